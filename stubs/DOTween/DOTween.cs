// Stand-in for DOTween (the tweening library): float tweens from a getter to an end value, linear,
// in scaled or unscaled time, run by the engine stand-in's frames.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public delegate void TweenCallback();

    public class Tween
    {
        internal DOSetter<float> setter;
        internal float from, to, duration, elapsed;
        internal bool unscaled, killed;
        private TweenCallback _onComplete;

        public void Kill() { killed = true; }

        public Tween SetUpdate(bool isIndependentUpdate) { unscaled = isIndependentUpdate; return this; }
        /// <summary>
        /// The ease is ignored, so every tween stays linear; DOTween applies the chosen ease, and
        /// OutQuad when none is set.
        /// </summary>
        public Tween SetEase(Ease ease) { return this; }
        public Tween OnComplete(TweenCallback action) { _onComplete = action; return this; }

        internal void Step(float dt)
        {
            elapsed += dt;
            float t = duration <= 0 || elapsed >= duration ? 1f : elapsed / duration;
            setter(from + (to - from) * t);
            if (t < 1f) return;
            killed = true;
            if (_onComplete != null) _onComplete();
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var tween = new Tweener { setter = setter, from = getter(), to = endValue, duration = duration };
            _tweens.Add(tween);
            return tween;
        }

        internal static void Step()
        {
            foreach (Tween t in _tweens.ToArray())
            {
                if (!t.killed) t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            _tweens.RemoveAll(t => t.killed);
        }
    }
}
