/*
 * Turns a drag with mouse button 0 into one of four swipe directions. A press records the start
 * point. While the button is held, each frame compares the pointer's offset from that point until
 * it passes a threshold, then stores the direction and invokes that direction's optional callback,
 * at most once per press. Other code can also read or set the last direction.
 */
using System;
using UnityEngine;

namespace engine.utils
{
    public class InputGesture : MonoBehaviour
    {
        public static InputGesture inst;

        public Vector3 _direction;
        public Action _leftAction;
        public Action _rightAction;
        public Action _upAction;
        public Action _downAction;
        
        void Awake()
        {
            inst = this;
        }
        
        public Vector3 CurrentDirection
        {
            get { return _direction; }
        }

        public void SetCurrentDirection(Vector3 dir)
        {
            _direction = dir;
        }

        public void Update()
        {
            DetectSwipe();
        }

        private Vector3 m_StartingTouch;
        private bool m_IsSwiping;
        void DetectSwipe()
        {
            //检测滑动
            if (m_IsSwiping)
            {
                var swipeDis = Input.mousePosition - m_StartingTouch;
                // Both axes are divided by screen width so that horizontal and vertical distances
                // share one unit. On a 1000-pixel-wide screen, a 10-pixel move gives magnitude
                // 0.01, which does not yet pass the threshold.
                swipeDis = new Vector2(swipeDis.x / Screen.width, swipeDis.y / Screen.width);
                if (swipeDis.magnitude > 0.01f)
                {
                    // The larger axis decides the direction. A tie goes to the horizontal branch,
                    // where a zero x counts as right.
                    if (Mathf.Abs(swipeDis.y) > Mathf.Abs(swipeDis.x))
                    {
                        if (swipeDis.y < 0)
                        {
                            //down
                            _direction = Vector3.down;
                            if (this._downAction != null)
                            {
                                this._downAction();
                            }
                        }
                        else
                        {
                            //up
                            _direction = Vector3.up;
                            if (this._upAction != null)
                            {
                                this._upAction();
                            }
                        }
                    }
                    else
                    {
                        if (swipeDis.x < 0)
                        {
                            //left
                            _direction = Vector3.left;
                            if (this._leftAction != null)
                            {
                                this._leftAction();
                            }
                        }
                        else
                        {
                            //right
                            _direction = Vector3.right;
                            if (this._rightAction != null)
                            {
                                this._rightAction();
                            }
                        }
                    }
                    // Ends the swipe so that one press fires at most one action, even if the drag
                    // continues.
                    m_IsSwiping = false;
                }
            }
            //检测新滑动
            if (Input.GetMouseButtonDown(0))
            {
                // This runs after the check above, so a new press is only measured from the next
                // frame.
                m_StartingTouch = Input.mousePosition;
                m_IsSwiping = true;
            }
            // got reset
            else if (Input.GetMouseButtonUp(0))
            {
                // Releasing before the threshold is reached discards the gesture without changing
                // the direction.
                m_IsSwiping = false;
            }
        }
    }
}
