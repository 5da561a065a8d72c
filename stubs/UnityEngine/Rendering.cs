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
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, RGB24 = 3 }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        static Texture2D _white;
        public static Texture2D whiteTexture => _white ?? (_white = new Texture2D(4, 4) { name = "UnityWhite" });
        public static Texture2D blackTexture => new Texture2D(4, 4) { name = "UnityBlack" };
        public void SetPixel(int x, int y, Color c) { }
        public void SetPixels(Color[] c) { }
        public void Apply() { }
    }
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => new Sprite { texture = t, rect = r, name = t?.name ?? "" };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        readonly HashSet<string> _keywords = new HashSet<string>();
        public Shader shader;
        public int renderQueue = 2000;
        public Texture mainTexture;
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; name = source.name; color = source.color; renderQueue = source.renderQueue; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string n, Color c) => _props[n] = c;
        public Color GetColor(string n) => _props.TryGetValue(n, out var v) ? (Color)v : Color.white;
        public void SetFloat(string n, float f) => _props[n] = f;
        public float GetFloat(string n) => _props.TryGetValue(n, out var v) ? Convert.ToSingle(v) : 0f;
        public void SetInt(string n, int i) => _props[n] = (float)i;
        public int GetInt(string n) => (int)GetFloat(n);
        public bool HasProperty(string n) => true;
        public void EnableKeyword(string k) => _keywords.Add(k);
        public void DisableKeyword(string k) => _keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => _keywords.Contains(k);
        public void SetOverrideTag(string tag, string value) { }
    }

    public class Mesh : Object
    {
        internal PrimitiveType primitive = PrimitiveType.Cube;
        /// <summary>Local box of the mesh: the unit primitive's.</summary>
        public Bounds bounds => primitive == PrimitiveType.Plane ? new Bounds(Vector3.zero, new Vector3(10, 0, 10))
            : primitive == PrimitiveType.Quad ? new Bounds(Vector3.zero, new Vector3(1, 1, 0))
            : primitive == PrimitiveType.Capsule || primitive == PrimitiveType.Cylinder ? new Bounds(Vector3.zero, new Vector3(1, 2, 1))
            : new Bounds(Vector3.zero, Vector3.one);
    }
    public class MeshFilter : Component
    {
        public Mesh mesh;
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material _material;
        public Material[] sharedMaterials = new Material[0];
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public int sortingOrder;
        public Material material
        {
            get => _material ?? (_material = new Material(Shader.Find("Standard")));
            set => _material = value;
        }
        public Material sharedMaterial { get => material; set => _material = value; }
        public Material[] materials { get => new[] { material }; set => _material = value.FirstOrDefault(); }
        public bool isVisible => enabled && gameObject.activeInHierarchy;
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
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[2];
        public bool useWorldSpace = true;
        public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public void SetPosition(int i, Vector3 p) => _positions[i] = p;
        public Vector3 GetPosition(int i) => _positions[i];
        public void SetPositions(Vector3[] p) { _positions = (Vector3[])p.Clone(); }
    }
    public class TrailRenderer : Renderer { public float time = 5f, startWidth = 1f, endWidth = 1f; }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f, bounceIntensity = 1f;
        public LightShadows shadows;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera current => main;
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
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var s = WorldToScreenPoint(p);
            return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        }
        public Ray ScreenPointToRay(Vector3 screen)
        {
            float half = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var dir = new Vector3((screen.x / pixelWidth * 2f - 1f) * half * aspect, (screen.y / pixelHeight * 2f - 1f) * half, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }
        public Ray ViewportPointToRay(Vector3 v) => ScreenPointToRay(new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z));
    }
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
    public class FlareLayer : Behaviour { }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) => origin + direction * d;
    }

    public class RenderSettings
    {
        public static Color ambientLight = Color.gray;
        public static bool fog;
        public static Color fogColor = Color.gray;
        public static float fogDensity = 0.01f;
        public static Material skybox;
    }

    // ----- audio -----
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public int samples => (int)(length * frequency);
        /// <summary>A clip whose length is read from a WAV header (byte rate and data size).</summary>
        internal static AudioClip FromWav(string name, byte[] data)
        {
            var clip = new AudioClip { name = name };
            if (data.Length < 44) return clip;
            clip.channels = BitConverter.ToInt16(data, 22);
            clip.frequency = BitConverter.ToInt32(data, 24);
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
            new AudioClip { name = name, length = lengthSamples / (float)frequency, channels = channels, frequency = frequency };
    }
    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _playStart = -1;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f, panStereo;
        public bool loop, playOnAwake = true, mute;
        public int priority = 128;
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
        public float time { get => _playStart < 0 || _clip == null ? 0 : (Time.time - _playStart) % Mathf.Max(0.0001f, _clip.length); set => _playStart = Time.time - value; }
        public void Play() { _playStart = Time.time; }
        public void Stop() { _playStart = -1; }
        public void Pause() { }
        public void UnPause() { }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
}
