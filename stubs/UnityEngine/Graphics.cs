// Stand-in for the Unity engine (a plain stand-in, not Unity, and no renderer): cameras, textures,
// sprites, particles and audio hold their state; audio prints what plays.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    /// <summary>An orthographic camera; main is the last one enabled.</summary>
    public class Camera : Behaviour
    {
        private static readonly List<Camera> _enabled = new List<Camera>();
        public float orthographicSize = 5f;

        /// <summary>
        /// Any enabled camera can be main here and no MainCamera tag is checked, unlike Unity,
        /// which gives the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return _enabled.Count > 0 ? _enabled[_enabled.Count - 1] : null; } }

        internal override void SetLive(bool live)
        {
            _enabled.Remove(this);
            if (live) _enabled.Add(this);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float halfH = orthographicSize, halfW = halfH * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x + halfW) / (2 * halfW) * Screen.width, (p.y - c.y + halfH) / (2 * halfH) * Screen.height, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfH = orthographicSize, halfW = halfH * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(p.x / Screen.width * 2 * halfW - halfW + c.x, p.y / Screen.height * 2 * halfH - halfH + c.y, p.z + c.z);
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    /// <summary>Pixels in memory, row 0 at the bottom; PNG and JPG through StbImageWriteSharp.</summary>
    public class Texture2D : Texture
    {
        private readonly Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { _pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) { return _pixels[y * width + x]; }
        /// <summary>
        /// Apply does nothing here because the pixels live only in memory; in Unity it uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG() { return Encode((w, s) => w.WritePng(Bytes(), width, height, ColorComponents.RedGreenBlueAlpha, s)); }
        public byte[] EncodeToJPG(int quality) { return Encode((w, s) => w.WriteJpg(Bytes(), width, height, ColorComponents.RedGreenBlueAlpha, s, quality)); }

        byte[] Encode(Action<ImageWriter, Stream> write)
        {
            var stream = new MemoryStream();
            write(new ImageWriter(), stream);
            return stream.ToArray();
        }

        byte[] Bytes()
        {
            var bytes = new byte[width * height * 4];
            for (int i = 0; i < _pixels.Length; i++)
            {
                Color c = _pixels[(height - 1 - i / width) * width + i % width];
                bytes[i * 4] = (byte)(c.r * 255); bytes[i * 4 + 1] = (byte)(c.g * 255); bytes[i * 4 + 2] = (byte)(c.b * 255); bytes[i * 4 + 3] = (byte)(c.a * 255);
            }
            return bytes;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteMaskInteraction maskInteraction;
    }

    public class SpriteMask : Behaviour
    {
        public Sprite sprite;
        public float alphaCutoff;
        public bool isCustomRangeActive;
    }

    public struct LayerMask
    {
        private static readonly string[] _builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(_builtin, layerName); }
    }

    public class Material : Object { }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id)) _ids[name] = id = _ids.Count + 1;
            return id;
        }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        public void SetTexture(int nameID, Texture value) { textures[nameID] = value; }
    }

    public class ParticleSystemRenderer : Component
    {
        private MaterialPropertyBlock _block = new MaterialPropertyBlock();
        public Material sharedMaterial;

        public void GetPropertyBlock(MaterialPropertyBlock properties) { properties.textures = new Dictionary<int, Texture>(_block.textures); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { _block.textures = new Dictionary<int, Texture>(properties.textures); }
    }

    /// <summary>Plays from when it is enabled for its duration in scaled time (Simulate steps it by
    /// hand), then stops; Stop ends it at once.</summary>
    public class ParticleSystem : MonoBehaviour
    {
        private float _time;
        private Color _startColor = Color.white;
        public float duration = 5f;
        public bool isStopped { get; private set; }

        public struct MinMaxGradient
        {
            public Color color;
        }

        public struct MainModule
        {
            internal ParticleSystem system;

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient { color = system._startColor }; }
                set { system._startColor = value.color; }
            }
        }

        public MainModule main { get { return new MainModule { system = this }; } }

        public void Stop() { isStopped = true; }

        /// <summary>Plays again each time its object is enabled (play on awake).</summary>
        void OnEnable()
        {
            isStopped = false;
            _time = 0;
        }

        /// <summary>
        /// withChildren and restart are ignored here and the time always adds on, unlike Unity,
        /// where restart set to true starts the simulation over.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            _time += t;
            if (_time >= duration) Stop();
        }

        void Update() { Simulate(Time.deltaTime, true, false); }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true here until Stop is called, unlike Unity, where it turns false
            // when a non-looping clip ends.
            isPlaying = true;
            Debug.Log("[audio] play " + clip.name + (loop ? " (loop)" : ""));
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip one) { Debug.Log("[audio] one shot " + one.name); }
    }
}
