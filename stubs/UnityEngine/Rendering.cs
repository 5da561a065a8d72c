// Stand-in for the engine's rendering and audio components (UnityEngine, UnityEngine.Rendering):
// no renderer and no sound; each component keeps its values as set. Renderer.bounds is the world
// box of its mesh, Camera.WorldToScreenPoint a perspective projection, and AudioSource.Play keeps
// isPlaying true for the clip's length. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader carrying the given name, so an unknown name never gives null
        /// here, unlike Unity, where Find returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public int width, height;
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        static Texture2D _white;
        public static Texture2D whiteTexture => _white ?? (_white = new Texture2D(4, 4) { name = "UnityWhite" });
    }
    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        readonly HashSet<string> _keywords = new HashSet<string>();
        public Shader shader;
        public int renderQueue = 2000;
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string n, Color c) => _props[n] = c;
        public Color GetColor(string n) => _props.TryGetValue(n, out var v) ? (Color)v : Color.white;
        public void SetFloat(string n, float f) => _props[n] = f;
        public void SetInt(string n, int i) => _props[n] = (float)i;
        public void EnableKeyword(string k) => _keywords.Add(k);
    }

    public class Mesh : Object
    {
        internal PrimitiveType primitive = PrimitiveType.Cube;
        /// <summary>Local box of the mesh: the unit primitive's.</summary>
        public Bounds bounds => primitive == PrimitiveType.Cylinder ? new Bounds(Vector3.zero, new Vector3(1, 2, 1))
            : new Bounds(Vector3.zero, Vector3.one);
    }
    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material _material;
        public Material material
        {
            get => _material ?? (_material = new Material(Shader.Find("Standard")));
            set => _material = value;
        }
        /// <summary>
        /// Here material and sharedMaterial are the same object, and reading material makes no
        /// copy. In Unity, reading material gives the renderer its own copy of the shared material.
        /// So a change made through material here is also seen through sharedMaterial.
        /// </summary>
        public Material sharedMaterial { get => material; set => _material = value; }
        /// <summary>World box of the mesh (a unit cube where there is no mesh).</summary>
        public virtual Bounds bounds
        {
            get
            {
                var local = GetComponent<MeshFilter>()?.mesh?.bounds ?? new Bounds(Vector3.zero, Vector3.one);
                return WorldBox(transform, local);
            }
        }
        internal static Bounds WorldBox(Transform t, Bounds local)
        {
            var b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
            var e = local.extents;
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }
    public class MeshRenderer : Renderer { }
    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[2];
        public bool useWorldSpace = true;
        public float startWidth = 1f, endWidth = 1f;
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public void SetPosition(int i, Vector3 p) => _positions[i] = p;
    }

    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f, range = 10f, spotAngle = 30f;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect => pixelWidth / (float)pixelHeight;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        /// <summary>Perspective projection: x, y in pixels from the bottom left, z the depth along the view.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float depth = local.z;
            float half = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float d = Mathf.Abs(depth) < 1e-6f ? 1e-6f : Mathf.Abs(depth);
            float nx = local.x / (d * half * aspect), ny = local.y / (d * half);
            if (depth < 0) { nx = -nx; ny = -ny; }
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, depth);
        }
    }
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    // ----- audio -----
    public enum AudioRolloffMode { Linear = 1 }
    public class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>A clip whose length is read from a WAV header (byte rate and data size).</summary>
        internal static AudioClip FromWav(string name, byte[] data)
        {
            var clip = new AudioClip { name = name };
            if (data.Length < 44) return clip;
            int byteRate = BitConverter.ToInt32(data, 28);
            int pos = 12, size = 0;
            while (pos + 8 <= data.Length)
            {
                var id = System.Text.Encoding.ASCII.GetString(data, pos, 4);
                int len = BitConverter.ToInt32(data, pos + 4);
                if (id == "data") { size = len; break; }
                pos += 8 + len + (len & 1);
            }
            clip.length = byteRate > 0 ? size / (float)byteRate : 0;
            return clip;
        }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = lengthSamples / (float)frequency };
    }
    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _playStart = -1;
        public float volume = 1f, pitch = 1f, spatialBlend, maxDistance = 500f;
        public bool loop, playOnAwake = true;
        public AudioRolloffMode rolloffMode;
        public AudioClip clip { get => _clip; set { _clip = value; } }
        public bool isPlaying
        {
            get
            {
                if (_playStart < 0 || _clip == null || !isActiveAndEnabled) return false;
                return loop || Time.time - _playStart < _clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
            }
        }
        public void Play() { _playStart = Time.time; }
        public void Stop() { _playStart = -1; }
        /// <summary>
        /// Empty body: nothing is played, unlike Unity, where PlayOneShot plays the clip once,
        /// scaled by volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        /// <summary>
        /// Empty body, unlike Unity, which creates a temporary object at position to play the clip
        /// and removes it when done.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}
