// Stand-in for FairyGUI (the UI library): controllers, transitions, windows, the root, the panel
// that puts a package component on screen, object pools and timers.
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace FairyGUI
{
    public class Controller
    {
        public string name;
        public int pageCount;
        public int selectedIndex;
    }

    public delegate void PlayCompleteCallback();

    /// <summary>Plays for its duration in real time, then calls back; Stop ends it without the callback.</summary>
    public class Transition
    {
        private Tween _tween;
        public string name;
        public float duration;
        public bool playing { get; private set; }

        public void Play(PlayCompleteCallback onComplete = null)
        {
            Stop();
            playing = true;
            _tween = DOTween.To(() => 0f, t => { }, 1f, duration).SetUpdate(true).OnComplete(() =>
            {
                playing = false;
                if (onComplete != null) onComplete();
            });
        }

        public void Stop()
        {
            if (_tween != null) _tween.Kill();
            playing = false;
        }

        /// <summary>The stand-in's transitions animate no properties, so their keyframe values go unused.</summary>
        public void SetValue(string label, params object[] aParams) { }
    }

    public class GRoot : GComponent
    {
        private static GRoot _inst;

        public static GRoot inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = new GRoot { name = "GRoot" };
                    _inst.SetSize(Screen.width, Screen.height);
                }
                return _inst;
            }
        }
    }

    public class Window : GComponent
    {
        private GComponent _contentPane;
        private bool _inited;
        public bool modal;

        public GComponent contentPane
        {
            get { return _contentPane; }
            set
            {
                _contentPane = value;
                AddChild(value);
                SetSize(value.width, value.height);
            }
        }

        protected virtual void OnInit() { }
        protected virtual void OnShown() { }

        public void Show()
        {
            if (!_inited)
            {
                _inited = true;
                OnInit();
            }
            // modal is never used; FairyGUI's root shows a modal layer behind a modal window,
            // blocking touches to what lies under it.
            GRoot.inst.AddChild(this);
            visible = true;
            OnShown();
        }

        public void Hide() { RemoveFromParent(); }
    }

    /// <summary>Puts the package's component on screen, full screen, when its ui is first asked for.</summary>
    public class UIPanel : MonoBehaviour
    {
        private GComponent _ui;
        public string packageName;
        public string componentName;

        public GComponent ui
        {
            get
            {
                if (_ui == null)
                {
                    _ui = UIPackage.CreateObject(packageName, componentName).asCom;
                    _ui.MakeFullScreen();
                    GRoot.inst.AddChild(_ui);
                }
                return _ui;
            }
        }
    }

    public class GObjectPool
    {
        private readonly Dictionary<string, Queue<GObject>> _pool = new Dictionary<string, Queue<GObject>>();

        public GObjectPool(Transform manager) { }

        public GObject GetObject(string url)
        {
            return _pool.TryGetValue(url, out Queue<GObject> q) && q.Count > 0 ? q.Dequeue() : UIPackage.CreateObjectFromURL(url);
        }

        public void ReturnObject(GObject obj)
        {
            if (!_pool.TryGetValue(obj.resourceURL, out Queue<GObject> q)) _pool[obj.resourceURL] = q = new Queue<GObject>();
            q.Enqueue(obj);
        }
    }

    public delegate void TimerCallback(object param);

    /// <summary>Calls back every interval in real time, repeat times (0: for ever).</summary>
    public class Timers
    {
        private class Timer { public float interval, elapsed; public int repeat; public TimerCallback callback; public object param; }

        private readonly List<Timer> _timers = new List<Timer>();
        public static Timers inst = new Timers();

        public void Add(float interval, int repeat, TimerCallback callback, object callbackParam = null)
        {
            // Each call adds a new timer, even for a callback already added; FairyGUI keeps one
            // timer per callback, so a repeated Add updates the existing one.
            _timers.Add(new Timer { interval = interval, repeat = repeat, callback = callback, param = callbackParam });
        }

        internal void Step()
        {
            foreach (Timer t in _timers.ToArray())
            {
                t.elapsed += Time.unscaledDeltaTime;
                if (t.elapsed < t.interval) continue;
                t.elapsed -= t.interval;
                if (t.repeat > 0 && --t.repeat == 0) _timers.Remove(t);
                t.callback(t.param);
            }
        }
    }
}
