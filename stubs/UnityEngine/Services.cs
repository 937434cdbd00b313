// Stand-in for the Unity engine (a plain stand-in, not Unity): time, input, screen, logging, the
// application, Resources and PlayerPrefs, as the host machine gives them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            // realtimeSinceStartup only adds each frame's delta here, unlike Unity, which reads
            // the real clock.
            realtimeSinceStartup += dt;
        }
    }

    public enum KeyCode { Escape }

    /// <summary>Mouse and keys as the host sets them; a press or release counts for one frame.</summary>
    public static class Input
    {
        private static bool _button, _down, _up;
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static void SetMouse(Vector3 position, bool pressed)
        {
            mousePosition = position;
            if (pressed != _button) { if (pressed) _down = true; else _up = true; }
            _button = pressed;
        }

        public static void PressKey(KeyCode key) { _keysDown.Add(key); }

        public static bool GetMouseButtonDown(int button) { return button == 0 && _down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _up; }
        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }

        internal static void EndFrame()
        {
            _down = _up = false;
            _keysDown.Clear();
        }
    }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Japanese, Korean, Portuguese, Russian, Spanish, Unknown }

    public static class Application
    {
        private static string _dataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>The machine's UI culture, as the player's device language.</summary>
        public static SystemLanguage systemLanguage = FromCulture(CultureInfo.CurrentUICulture);

        public static event Action quitting;

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(_dataPath); return _dataPath; }
            set { _dataPath = value; }
        }

        static SystemLanguage FromCulture(CultureInfo culture)
        {
            string lang = culture.TwoLetterISOLanguageName;
            if (lang == "zh") return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
            return Enum.TryParse(new CultureInfo(lang).EnglishName, out SystemLanguage value) ? value : SystemLanguage.Unknown;
        }

        public static void OpenURL(string url) { Console.WriteLine("[Application] OpenURL " + url); }

        public static void Quit()
        {
            // Quit only prints and raises quitting here, and the process keeps running, unlike
            // Unity, which closes the player.
            Console.WriteLine("[Application] Quit");
            if (quitting != null) quitting();
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>Loads from the Resources folder beside the build: text files as TextAsset, PNG files
    /// as Sprite; prefabs are not written, so a GameObject load gives null.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            if (typeof(T) == typeof(TextAsset)) return new TextAsset { name = path, text = File.ReadAllText(file) } as T;
            if (typeof(T) == typeof(Sprite))
            {
                byte[] png = File.ReadAllBytes(file);
                var tex = new Texture2D(BigEndian(png, 16), BigEndian(png, 20));
                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                sprite.name = Path.GetFileName(path);
                return sprite as T;
            }
            return null;
        }

        static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
    }

    /// <summary>Kept in a file under persistentDataPath, written at each change.</summary>
    public static class PlayerPrefs
    {
        private static string _file;
        private static Dictionary<string, string> _values;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (file != _file)
                {
                    _file = file;
                    _values = File.Exists(file)
                        ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        /// <summary>
        /// A stored value that is not an integer makes int.Parse throw here, unlike Unity, which
        /// returns the default value.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(_file, _values.Select(p => p.Key + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }
}
