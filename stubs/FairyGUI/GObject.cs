// Stand-in for FairyGUI (the UI library; its drawing is a plain stand-in): the UI tree, events and
// the objects the scripts use. A click that the host feeds (Click) fires onClick, and on a list's
// item the list's onClickItem too.
using System.Collections.Generic;
using System.Xml.Linq;
using DG.Tweening;
using UnityEngine;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    public class EventContext
    {
        public GObject sender;
        public object data;
    }

    public class EventListener
    {
        private readonly GObject _owner;
        private readonly List<EventCallback1> _callbacks = new List<EventCallback1>();

        public EventListener(GObject owner) { _owner = owner; }

        public void Add(EventCallback0 callback) { _callbacks.Add(c => callback()); }
        public void Add(EventCallback1 callback) { _callbacks.Add(callback); }

        public void Call(object data = null)
        {
            var context = new EventContext { sender = _owner, data = data };
            foreach (var callback in _callbacks.ToArray()) callback(context);
        }
    }

    public enum RelationType { Left_Left, Top_Top, Bottom_Top, Bottom_Bottom }

    public class GObject
    {
        public string name = string.Empty;
        public object data;
        public GComponent parent { get; internal set; }
        public float x, y, width, height, initWidth, initHeight, rotation;
        public float alpha = 1f;
        public bool visible = true, touchable = true;
        public int sortingOrder;
        public string resourceURL;
        public EventListener onClick;

        public GObject() { onClick = new EventListener(this); }

        public virtual string text { get; set; }

        public Vector2 size { get { return new Vector2(width, height); } set { SetSize(value.x, value.y); } }
        public Vector3 position { get { return new Vector3(x, y, 0); } set { SetXY(value.x, value.y); } }

        public GComponent asCom { get { return this as GComponent; } }
        public GButton asButton { get { return this as GButton; } }
        public GTextField asTextField { get { return this as GTextField; } }
        public GTextInput asTextInput { get { return this as GTextInput; } }
        public GImage asImage { get { return this as GImage; } }
        public GGraph asGraph { get { return this as GGraph; } }
        public GList asList { get { return this as GList; } }
        public GLoader asLoader { get { return this as GLoader; } }

        public void SetXY(float xv, float yv) { x = xv; y = yv; }
        public void SetSize(float w, float h) { width = w; height = h; }

        public void Center()
        {
            GComponent r = parent ?? GRoot.inst;
            SetXY((r.width - width) / 2, (r.height - height) / 2);
        }

        public void MakeFullScreen() { SetSize(GRoot.inst.width, GRoot.inst.height); }

        public void RemoveFromParent() { if (parent != null) parent.RemoveChild(this); }

        /// <summary>Relations keep a layout when the screen resizes; the stand-in's screen never does.</summary>
        public void AddRelation(GObject target, RelationType relationType) { }

        public Vector2 LocalToRoot(Vector2 pt, GRoot r)
        {
            // Only sums each ancestor's x and y; FairyGUI's conversion also applies scale,
            // rotation and pivot.
            for (GObject o = this; o != null && o != r; o = o.parent) pt += new Vector2(o.x, o.y);
            return pt;
        }

        public Tweener TweenFade(float endValue, float duration)
        {
            return (Tweener)DOTween.To(() => alpha, v => alpha = v, endValue, duration).SetUpdate(true);
        }

        public Tweener TweenMove(Vector2 endValue, float duration)
        {
            Vector2 start = new Vector2(x, y);
            return (Tweener)DOTween.To(() => 0f, t => position = start + (endValue - start) * t, 1f, duration).SetUpdate(true);
        }

        public virtual void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            foreach (XAttribute a in xml.element.Attributes())
            {
                string v = a.Value;
                switch (a.Name.LocalName)
                {
                    case "name": name = v; break;
                    case "x": x = float.Parse(v); break;
                    case "y": y = float.Parse(v); break;
                    case "width": width = initWidth = float.Parse(v); break;
                    case "height": height = initHeight = float.Parse(v); break;
                    case "text": text = v; break;
                    case "visible": visible = v == "true"; break;
                }
            }
        }

        /// <summary>The host's tap on this object.</summary>
        public void Click()
        {
            if (!touchable) return;
            if (this is GButton && UIConfig.buttonSound != null && UIConfig.buttonSoundVolumeScale > 0)
            {
                // The click sound is only logged; FairyGUI plays buttonSound through the stage,
                // scaled by buttonSoundVolumeScale.
                Debug.Log("[audio] one shot " + UIConfig.buttonSound.nativeClip.name);
            }
            onClick.Call();
            if (parent is GList list) list.ClickItem(this);
        }
    }

    public class GTextField : GObject
    {
        public Color color = Color.black;
    }

    public class GTextInput : GTextField { }

    public class GImage : GObject
    {
        public float fillAmount = 1f;
    }

    public class GoWrapper
    {
        public GameObject wrapTarget;

        public GoWrapper(GameObject go) { wrapTarget = go; }
    }

    public class GGraph : GObject
    {
        public GoWrapper nativeObject;

        public void SetNativeObject(GoWrapper obj) { nativeObject = obj; }
    }

    public class GLoader : GObject
    {
        public string url;
    }

    public class GComponent : GObject
    {
        private readonly List<GObject> _children = new List<GObject>();
        private readonly List<Controller> _controllers = new List<Controller>();
        private readonly List<Transition> _transitions = new List<Transition>();
        public bool fairyBatching;

        public int numChildren { get { return _children.Count; } }

        public GObject AddChild(GObject child)
        {
            child.RemoveFromParent();
            _children.Add(child);
            child.parent = this;
            return child;
        }

        public GObject RemoveChild(GObject child)
        {
            _children.Remove(child);
            child.parent = null;
            return child;
        }

        public GObject GetChild(string childName) { return _children.Find(c => c.name == childName); }
        public GObject GetChildAt(int index) { return _children[index]; }
        public Controller GetController(string controllerName) { return _controllers.Find(c => c.name == controllerName); }
        public Controller GetControllerAt(int index) { return _controllers[index]; }
        public Transition GetTransition(string transitionName) { return _transitions.Find(t => t.name == transitionName); }
        public Transition GetTransitionAt(int index) { return _transitions[index]; }
        public List<Controller> Controllers { get { return _controllers; } }

        /// <summary>
        /// Does nothing here; FairyGUI marks the component's batching for rebuilding when
        /// fairyBatching is on.
        /// </summary>
        public void InvalidateBatchingState(bool childrenChanged) { }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            foreach (XElement e in xml.element.Elements())
            {
                string n = (string)e.Attribute("name");
                if (e.Name == "controller") _controllers.Add(new Controller { name = n, pageCount = (int)e.Attribute("pages") });
                else if (e.Name == "transition") _transitions.Add(new Transition { name = n, duration = (float)e.Attribute("duration") });
                else AddChild(xml.owner.CreateChild(e));
            }
        }

        /// <summary>The drawing stand-in: the component's pixels, white, with each visible child a
        /// grey rectangle.</summary>
        public Texture2D DrawToTexture()
        {
            var tex = new Texture2D((int)width, (int)height);
            Fill(tex, this, 0, 0, Color.white);
            return tex;
        }

        static void Fill(Texture2D tex, GObject o, float ox, float oy, Color color)
        {
            for (int py = (int)System.Math.Max(0, oy); py < System.Math.Min(tex.height, oy + o.height); py++)
            {
                for (int px = (int)System.Math.Max(0, ox); px < System.Math.Min(tex.width, ox + o.width); px++) tex.SetPixel(px, tex.height - 1 - py, color);
            }
            if (o is GComponent com)
            {
                foreach (GObject c in com._children)
                {
                    if (c.visible) Fill(tex, c, ox + c.x, oy + c.y, new Color(color.r * 0.8f, color.g * 0.8f, color.b * 0.8f));
                }
            }
        }
    }

    public class GButton : GComponent
    {
        public bool selected;
    }

    public delegate void ListItemRenderer(int index, GObject item);

    public class GList : GComponent
    {
        public string defaultItem;
        public ListItemRenderer itemRenderer;
        public EventListener onClickItem;

        public GList() { onClickItem = new EventListener(this); }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);
            string item = (string)xml.element.Attribute("item");
            if (item != null) defaultItem = UIPackage.GetItemURL(xml.owner.name, item);
        }

        /// <summary>Makes or removes items of the default item to the count, then renders each.</summary>
        public int numItems
        {
            get { return numChildren; }
            // Removed items are dropped and new ones created from defaultItem; FairyGUI's list
            // returns them to and takes them from its object pool.
            set
            {
                while (numChildren > value) RemoveChild(GetChildAt(numChildren - 1));
                while (numChildren < value) AddChild(UIPackage.CreateObjectFromURL(defaultItem));
                if (itemRenderer != null)
                {
                    for (int i = 0; i < value; i++) itemRenderer(i, GetChildAt(i));
                }
            }
        }

        /// <summary>Single selection: the item's button is selected and the others not.</summary>
        public void AddSelection(int index, bool scrollItToView)
        {
            // Every button but the given one is always deselected; FairyGUI's AddSelection keeps
            // other selections when the list's selection mode allows several.
            for (int i = 0; i < numChildren; i++)
            {
                if (GetChildAt(i) is GButton b) b.selected = i == index;
            }
            if (scrollItToView) ScrollToView(index, false);
        }

        /// <summary>The stand-in draws no scrolling view, so there is nothing to move.</summary>
        public void ScrollToView(int index, bool ani) { }

        internal void ClickItem(GObject item)
        {
            AddSelection(GetChildIndex(item), false);
            onClickItem.Call(item);
        }

        public int GetChildIndex(GObject item)
        {
            for (int i = 0; i < numChildren; i++) if (GetChildAt(i) == item) return i;
            return -1;
        }
    }
}
