// Stand-in for the Unity engine (a plain stand-in, not Unity): objects, components and their
// lifecycle, coroutines and the frame loop that the host (Player.Frame) drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Destroy acts at once here and removes the object or component immediately, even a
        /// Transform, unlike Unity, which waits until after the current Update loop and refuses to
        /// destroy a Transform.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c && !c.destroyed) { c.gameObject.components.Remove(c); c.Kill(); }
        }

        /// <summary>Copies the object, its components (their fields, references within the copy
        /// pointing at the copy) and its children, as a new root object.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<object, object>();
            // The copy keeps the original's name here, unlike Unity, which appends (Clone) to it.
            GameObject copy = original.Copy(map, null);
            foreach (var c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        if (v != null && map.TryGetValue(v, out object mapped)) f.SetValue(c, mapped);
                    }
                }
            }
            copy.Activate(copy.activeInHierarchy);
            return copy;
        }

        internal Object Clone() { return (Object)MemberwiseClone(); }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        private bool _active = true;
        public Transform transform;
        public int layer;

        /// <summary>
        /// A new object is named GameObject by default here, unlike Unity, which names it New Game
        /// Object.
        /// </summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            Player.objects.Add(this);
        }

        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get { return _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.Attach(this);
            components.Add(c);
            if (activeInHierarchy) c.SetLive(true);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool was = activeInHierarchy;
            _active = value;
            if (was != activeInHierarchy) Activate(!was);
        }

        internal void Activate(bool live)
        {
            foreach (var c in components.ToList()) c.SetLive(live);
            foreach (var child in transform.children.ToList())
            {
                if (child.gameObject._active) child.gameObject.Activate(live);
            }
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyTree();
            foreach (var c in components.ToList()) c.Kill();
            destroyed = true;
            transform.parent = null;
            Player.objects.Remove(this);
        }

        internal GameObject Copy(Dictionary<object, object> map, Transform parent)
        {
            var go = (GameObject)Clone();
            map[this] = go;
            go.components = new List<Component>();
            foreach (var c in components)
            {
                var cc = (Component)c.Clone();
                cc.Reset();
                cc.Attach(go);
                go.components.Add(cc);
                map[c] = cc;
            }
            go.transform = (Transform)map[transform];
            go.transform.children = new List<Transform>();
            go.transform.parentTransform = parent;
            if (parent != null) parent.children.Add(go.transform);
            foreach (var child in transform.children) child.gameObject.Copy(map, go.transform);
            Player.objects.Add(go);
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform;

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

        internal void Attach(GameObject go) { gameObject = go; transform = go.transform; }
        internal virtual void Reset() { }
        internal virtual void SetLive(bool live) { }
        internal virtual void Kill() { SetLive(false); destroyed = true; }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                bool was = gameObject.activeInHierarchy;
                parentTransform = value;
                if (value != null) value.children.Add(this);
                if (was != gameObject.activeInHierarchy) gameObject.Activate(!was);
            }
        }

        public Vector3 position
        {
            // World position here only adds up the parents' local positions and ignores their
            // scale, unlike Unity, where a parent's scale and rotation also apply.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled here only stops Start and Update in Player.Frame, unlike Unity, where it
        /// also calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    /// <summary>Unity's script component: Awake, OnEnable, Start, Update, OnDisable and OnDestroy are
    /// found by name, private and inherited ones too, and called as Unity does.</summary>
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started, live;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!_messages.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _messages[key] = m;
            }
            if (m != null) m.Invoke(this, null);
        }

        internal override void Reset()
        {
            awoken = started = live = destroyed = false;
            coroutines = new List<Coroutine>();
        }

        internal override void SetLive(bool value)
        {
            if (live == value) return;
            live = value;
            if (value)
            {
                Player.behaviours.Add(this);
                if (!awoken) { awoken = true; Send("Awake"); }
                Send("OnEnable");
            }
            else
            {
                Player.behaviours.Remove(this);
                coroutines.Clear();
                Send("OnDisable");
            }
        }

        internal override void Kill()
        {
            SetLive(false);
            if (awoken) Send("OnDestroy");
            destroyed = true;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            coroutines.Remove(routine);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>A running coroutine: yield null waits a frame, WaitForSeconds waits in scaled time,
    /// an AsyncOperation until it is done, and a nested IEnumerator runs to its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private Func<bool> _waiting;
        internal bool done;

        internal Coroutine(IEnumerator routine) { _stack.Push(routine); }

        internal void Step()
        {
            if (_waiting != null && _waiting()) return;
            _waiting = null;
            while (_stack.Count > 0)
            {
                IEnumerator top = _stack.Peek();
                if (!top.MoveNext()) { _stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { _stack.Push(nested); continue; }
                if (y is WaitForSeconds w)
                {
                    float end = Time.time + w.seconds;
                    _waiting = () => Time.time < end;
                }
                else if (y is AsyncOperation op) _waiting = () => !op.isDone;
                else if (y is Coroutine c) _waiting = () => !c.done;
                return;
            }
            done = true;
        }
    }

    /// <summary>The host's side of the engine: one call of Frame advances one frame.</summary>
    public static class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            foreach (var b in behaviours.ToList())
            {
                if (b.live && b.enabled && !b.started) { b.started = true; b.Send("Start"); }
            }
            foreach (var b in behaviours.ToList())
            {
                if (b.live && b.enabled && b.started) b.Send("Update");
            }
            foreach (var b in behaviours.ToList())
            {
                foreach (var c in b.coroutines.ToList())
                {
                    if (!b.live || !b.coroutines.Contains(c)) continue;
                    c.Step();
                    if (c.done) b.coroutines.Remove(c);
                }
            }
            DG.Tweening.DOTween.Step();
            FairyGUI.Timers.inst.Step();
            Input.EndFrame();
        }
    }
}
