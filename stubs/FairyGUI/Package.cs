// Stand-in for FairyGUI (the UI library): UIPackage reads a package description, a plain XML file
// in Resources named as the package (components with their children, controllers and transitions,
// a list's default item, images and sounds), and builds objects from it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace FairyGUI.Utils
{
    public class XML
    {
        internal readonly XElement element;
        internal readonly UIPackage owner;

        internal XML(XElement element, UIPackage owner)
        {
            this.element = element;
            this.owner = owner;
        }
    }
}

namespace FairyGUI
{
    public class NTexture
    {
        public Texture nativeTexture;
        public bool disposed;

        public NTexture(Texture texture) { nativeTexture = texture; }
    }

    public class NAudioClip
    {
        public AudioClip nativeClip;

        public NAudioClip(AudioClip clip) { nativeClip = clip; }
    }

    public static class UIConfig
    {
        public static NAudioClip buttonSound;
        public static float buttonSoundVolumeScale = 1f;
    }

    public static class UIObjectFactory
    {
        internal static readonly Dictionary<string, Type> extensions = new Dictionary<string, Type>();

        public static void SetPackageItemExtension(string url, Type type) { extensions[url] = type; }
    }

    public class UIPackage
    {
        private static readonly Dictionary<string, UIPackage> _packages = new Dictionary<string, UIPackage>();
        private readonly Dictionary<string, XElement> _items;
        public readonly string id, name;

        private UIPackage(XElement root)
        {
            id = (string)root.Attribute("id");
            name = (string)root.Attribute("name");
            _items = root.Elements().ToDictionary(e => (string)e.Attribute("name"));
        }

        /// <summary>Loaded from Resources on first use; null when there is no such package.</summary>
        public static UIPackage GetByName(string name)
        {
            // FairyGUI's GetByName only finds packages already added with AddPackage and never
            // loads one itself.
            if (!_packages.TryGetValue(name, out UIPackage pkg))
            {
                TextAsset text = Resources.Load<TextAsset>(name);
                if (text == null) return null;
                _packages[name] = pkg = new UIPackage(XElement.Parse(text.text));
            }
            return pkg;
        }

        public static string GetItemURL(string pkgName, string resName)
        {
            UIPackage pkg = GetByName(pkgName);
            return pkg != null && pkg._items.TryGetValue(resName, out XElement item) ? pkg.Url(item) : null;
        }

        public static GObject CreateObject(string pkgName, string resName)
        {
            // A missing package or item throws here; FairyGUI's CreateObject logs an error and
            // returns null.
            UIPackage pkg = GetByName(pkgName);
            return pkg.Create(pkg._items[resName]);
        }

        public static GObject CreateObjectFromURL(string url)
        {
            foreach (UIPackage pkg in _packages.Values)
            {
                XElement item = pkg._items.Values.FirstOrDefault(e => pkg.Url(e) == url);
                if (item != null) return pkg.Create(item);
            }
            return null;
        }

        /// <summary>A sound item as NAudioClip, an image item as a blank NTexture of its size.</summary>
        public static object GetItemAsset(string pkgName, string resName)
        {
            // A missing package or item throws here, where FairyGUI returns null; a sound comes
            // back as an empty AudioClip named after the item instead of the package's loaded
            // audio.
            XElement item = GetByName(pkgName)._items[resName];
            if (item.Name == "sound") return new NAudioClip(new AudioClip { name = resName });
            return new NTexture(new Texture2D((int)item.Attribute("width"), (int)item.Attribute("height")) { name = resName });
        }

        string Url(XElement item) { return "ui://" + id + (string)item.Attribute("id"); }

        GObject Create(XElement item)
        {
            string url = Url(item);
            GObject obj = UIObjectFactory.extensions.TryGetValue(url, out Type type) ? (GObject)Activator.CreateInstance(type) : New(item.Name.LocalName);
            obj.resourceURL = url;
            obj.ConstructFromXML(new Utils.XML(item, this));
            return obj;
        }

        /// <summary>A child: made from the package item its src names, then given its own attributes;
        /// or, without src, a new object of its element's kind.</summary>
        internal GObject CreateChild(XElement e)
        {
            string src = (string)e.Attribute("src");
            GObject obj = src != null ? Create(_items[src]) : New(e.Name.LocalName);
            obj.ConstructFromXML(new Utils.XML(src != null ? new XElement(e.Name, e.Attributes()) : e, this));
            return obj;
        }

        static GObject New(string kind)
        {
            switch (kind)
            {
                case "button": return new GButton();
                case "component": return new GComponent();
                case "text": return new GTextField();
                case "input": return new GTextInput();
                case "image": return new GImage();
                case "graph": return new GGraph();
                case "loader": return new GLoader();
                case "list": return new GList();
                default: throw new ArgumentException("unknown object kind " + kind);
            }
        }
    }
}
