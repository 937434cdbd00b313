/*
 * A singleton shows a full-screen dialog with a countdown that offers a rewarded video. The dialog
 * is built and its buttons are wired on the first Show. Every Show then restarts a linear fill
 * tween and a coroutine that counts the label down once per real-time second. A finished ad hides
 * the dialog and calls the success callback. When the countdown ends or a close button is pressed,
 * FHTimeEnd hides the dialog after a short delay and reports whether a close button caused it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FairyGUI;
using UnityEngine;

namespace engine.UI
{
    public class CommonFHUI
    {
        public static CommonFHUI inst = new CommonFHUI();
        private Action _fhSuccessAction;
        private Action<bool> _fhTimeEndAction;
        private GComponent _fhDialog;
        private GButton _fh_videoBtn;
        private GImage _fh_timeImage;
        private Tween _fh_time_tween;
        private GTextField _fh_timeTxt;
        private Coroutine _waitTimeTxtCoroutine;
        private bool _isClickShowAdBtn;
        private bool _isClickCloseBtn;
        /// <summary>
        /// Read only when the dialog is first created, so SetPkgName must be called before the
        /// first Show to have any effect.
        /// </summary>
        private string _pkgName = "UI";
        CommonFHUI()
        {
            
        }

        public void SetPkgName(string pname)
        {
            _pkgName = pname;
        }

        public void Show(Action fhSuccessAction,Action<bool> fhTimeEndAction,int waitTime=5)
        {
            _fhSuccessAction = fhSuccessAction;
            _fhTimeEndAction = fhTimeEndAction;
            _isClickShowAdBtn = false;
            _isClickCloseBtn = false;

            // Stops the previous countdown so two coroutines never write to the label at once.
            if (_waitTimeTxtCoroutine!=null)
            {
                GameEngine.inst.StopCoroutine(_waitTimeTxtCoroutine);
            }

            if (_fh_time_tween!=null)
            {
                _fh_time_tween.Kill();
            }
            if (_fhDialog==null)
            {
                // Runs only on the first Show; later calls reuse this dialog, so the click
                // handlers below are added only once.
                _fhDialog = UIPackage.CreateObject(_pkgName, "Public_FHGameDialog").asCom;
                GRoot.inst.AddChild(_fhDialog);
                _fhDialog.MakeFullScreen();
                _fhDialog.Center();

                _fh_timeTxt = _fhDialog.GetChild("timeTxt").asTextField;
                _fh_videoBtn = _fhDialog.GetChild("videoBtn").asButton;
                _fh_videoBtn.onClick.Add(() =>
                {
                    if (LG.Debug)
                    {
                        Debug.Log("CommonFHUI->Click ShowAds.");
                    }
                    _isClickShowAdBtn = true;
                    // Killing the tween without completing it keeps OnComplete from calling
                    // FHTimeEnd while the ad plays.
                    _fh_time_tween.Kill();
                    Ad.AdManager.ShowRewardedVideo(() =>
                    {
                        if (LG.Debug)
                        {
                            Debug.Log("CommonFHUI-> ShowAds Finish.");
                        }
                        GameEngine.inst.StopCoroutine(_waitTimeTxtCoroutine);
                        _fhDialog.visible = false;
                        if (_fhSuccessAction!=null)
                        {
                            _fhSuccessAction();
                        }
                    },
                    ()=>
                    {
                        if (LG.Debug)
                        {
                            Debug.Log("CommonFHUI-> ShowAds no Finish.");
                        }

                        // If the ad did not finish, the fill and label are shown as expired and
                        // the flag is cleared, so a close button can now end the dialog; the tween
                        // is not restarted.
                        GameEngine.inst.StopCoroutine(_waitTimeTxtCoroutine);
                        _fh_timeImage.fillAmount = 1;
                        _fh_timeTxt.text = "0";
                        _isClickShowAdBtn = false;
                    });
                });
                _fh_timeImage =  _fhDialog.GetChild("timeImage").asImage;
                
                _fhDialog.GetChild("closeBtn").onClick.Add(() =>
                {
                    _isClickCloseBtn = true;
                    FHTimeEnd();
                });
                _fhDialog.GetChild("closeBtn2").onClick.Add(() =>
                {
                    _isClickCloseBtn = true;
                    FHTimeEnd();
                });
            }
            _fhDialog.alpha = 0;
            _fhDialog.visible = true;
            _fh_timeImage.fillAmount = 0;
            // SetUpdate(true) runs the tween on unscaled time, matching the realtimeSinceStartup
            // checks in the coroutines, so the countdown still runs when timeScale is zero.
            _fh_time_tween=DOTween.To(() => _fh_timeImage.fillAmount, x => _fh_timeImage.fillAmount = x, 1f, waitTime)
                .SetUpdate(true).SetEase(Ease.Linear).OnComplete(FHTimeEnd);
            _fh_timeTxt.text = $"{waitTime}";
            _fhDialog.TweenFade(1, 0.5f);
            
            _waitTimeTxtCoroutine= GameEngine.inst.StartCoroutine(CountDownLabel(waitTime));
        }

        /// <summary>
        /// With waitTime 5, Show has already set the label to "5", and after each real second it
        /// becomes 4, 3, 2, 1, 0.
        /// </summary>
        IEnumerator CountDownLabel(int waitTime)
        {
            int time = 1;
            for (int i = waitTime-1; i >=0; --i)
            {
                var start = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup < start + time)
                {
                    yield return null;
                }
                _fh_timeTxt.text = $"{i}";
            }
            
        }
        
        IEnumerator WaitTime(float time,Action action)
        {
            var start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + time)
            {
                yield return null;
            }
            if (action!=null)
            {
                action();
            }
        }

        private void FHTimeEnd()
        {
            // Calls are ignored while the ad button is active or after the dialog is hidden.
            if (!_isClickShowAdBtn && _fhDialog.visible)
            {
                _fh_time_tween.Kill();
                // The 0.3 s delay rechecks visibility, because a finished ad may have hidden the
                // dialog in the meantime.
                GameEngine.inst.StartCoroutine(WaitTime(0.3f,()=>
                {
                    if (_fhDialog.visible)
                    {
                        if (LG.Debug)
                        {
                            Debug.Log("CommonFHUI->FHTimeEnd..."+_fhDialog.visible);
                        }
                        _fhDialog.visible = false;
                        if (_fhTimeEndAction!=null)
                        {
                            // The flag is true when a close button ended the dialog and false when
                            // the countdown ran out; Show resets it each time.
                            _fhTimeEndAction(_isClickCloseBtn);
                        }
                    }
                }));
                
            }
            
        }
    }
}
