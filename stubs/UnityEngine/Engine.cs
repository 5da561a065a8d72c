// Stand-in for the engine's services (UnityEngine, UnityEngine.SceneManagement): Time, Input,
// Cursor, Screen, Display, Application, Debug, PlayerPrefs (kept in a file), Resources (the
// project's Resources/ folder, each file a blank placeholder) and SceneManager, plus the
// attributes the scripts use. Not the engine's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        static float _time, _deltaTime, _unscaledDeltaTime, _realtime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float fixedTime;
        public static int frameCount;
        public static float time => Host.InFixedStep ? fixedTime : _time;
        public static float deltaTime => Host.InFixedStep ? fixedDeltaTime : _deltaTime;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        public static float unscaledTime => _realtime;
        public static float realtimeSinceStartup => _realtime;
        public static float timeSinceLevelLoad => _time;
        public static float smoothDeltaTime => _deltaTime;
        internal static void BeginFrame(float dt)
        {
            _unscaledDeltaTime = dt;
            _realtime += dt;
            _deltaTime = dt * timeScale;
            _time += _deltaTime;
        }
        internal static void Reset()
        {
            _time = _deltaTime = _unscaledDeltaTime = _realtime = fixedTime = 0;
            timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(),
            _up = new HashSet<KeyCode>(), _tapped = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;
        public static bool anyKey => _held.Count > 0;
        public static bool anyKeyDown => _down.Count > 0;

        public static bool GetKey(KeyCode k) => _held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => _down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => _up.Contains(k);
        public static bool GetKey(string name) => GetKey(ToKeyCode(name));
        public static bool GetKeyDown(string name) => GetKeyDown(ToKeyCode(name));
        public static bool GetKeyUp(string name) => GetKeyUp(ToKeyCode(name));
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        public static float GetAxis(string name) => _axes.TryGetValue(name, out var v) ? v : 0f;
        public static float GetAxisRaw(string name) { float v = GetAxis(name); return v > 0 ? 1 : v < 0 ? -1 : 0; }
        public static bool GetButton(string name) => false;
        public static bool GetButtonDown(string name) => false;

        /// <summary>Key names as the engine writes them ("p", "return", "left shift", "[enter]", "1").</summary>
        internal static KeyCode ToKeyCode(string name)
        {
            var n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (n == "enter" || n == "[enter]") return KeyCode.KeypadEnter;
            if (n == "esc") return KeyCode.Escape;
            n = n.Replace(" ", "");
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                if (k.ToString().ToLowerInvariant() == n) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        internal static void Press(KeyCode k) { if (_held.Add(k)) _down.Add(k); _tapped.Remove(k); }
        internal static void Release(KeyCode k) { if (_held.Remove(k)) _up.Add(k); }
        internal static void Tap(KeyCode k) { Press(k); _tapped.Add(k); }
        internal static void SetAxis(string axis, float v) => _axes[axis] = v;
        internal static void EndFrame()
        {
            _down.Clear(); _up.Clear();
            foreach (var k in _tapped.ToArray()) Release(k);
            _tapped.Clear();
        }
        internal static void Reset()
        {
            _held.Clear(); _down.Clear(); _up.Clear(); _tapped.Clear(); _axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public struct Resolution { public int width, height; }
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen = true;
        public static FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;
        public static float dpi => 96f;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed; }
    }
    public class Display
    {
        public static Display main { get; } = new Display();
        public static Display[] displays => new[] { main };
        public int systemWidth => 1920;
        public int systemHeight => 1080;
        public int renderingWidth => Screen.width;
        public int renderingHeight => Screen.height;
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string version => "1.0";
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static string persistentDataPath => AppContext.BaseDirectory;
        public static void Quit() => Host.QuitRequested = true;
        public static void OpenURL(string url) { }
    }

    public class Logger
    {
        public bool logEnabled = true;
    }
    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();
        public static bool isDebugBuild => true;
        static void Write(string kind, object message)
        {
            if (!unityLogger.logEnabled) return;
            var line = kind + message;
            Host.Log.Add(line);
            if (Host.EchoLog) Console.WriteLine(line);
        }
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception e) => Write("Exception: ", e);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d = 0f) { }
        public static void DrawRay(Vector3 a, Vector3 dir, Color c, float d = 0f) { }
    }

    /// <summary>Kept in a JSON file beside the program, so a second run sees what the first saved.</summary>
    public static class PlayerPrefs
    {
        public static string FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, JsonElement> _values;
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, JsonElement>();
                    if (File.Exists(FilePath))
                        try { _values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)); }
                        catch (JsonException) { }
                }
                return _values;
            }
        }
        static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); Save(); }
        public static void SetInt(string key, int v) => Set(key, v);
        /// <summary>Kept with a decimal point, so a whole float (1) reads back as a float, not an int.</summary>
        public static void SetFloat(string key, float v)
        {
            var s = v.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            Values[key] = JsonDocument.Parse(s.Contains('.') || s.Contains('E') ? s : s + ".0").RootElement.Clone();
            Save();
        }
        public static void SetString(string key, string v) => Set(key, v ?? "");
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out var i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number && !e.TryGetInt32(out _) ? e.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    /// <summary>Reads the project's Resources/ folder: each file there is a blank placeholder of the
    /// asked type named after the file.</summary>
    public static class Resources
    {
        static string _root;
        public static string Root
        {
            get
            {
                if (_root != null) return _root;
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && Directory.Exists(Path.Combine(d.FullName, "stubs")))
                        return _root = Path.Combine(d.FullName, "Resources");
                return _root = Path.Combine(AppContext.BaseDirectory, "Resources");
            }
            set => _root = value;
        }
        static readonly Dictionary<(string, Type), Object> _cache = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path) && !f.EndsWith(".meta"));
            return file == null ? null : FromFile(file, type);
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => FromFile(f, typeof(T))).OfType<T>().ToArray();
        }

        static Object FromFile(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (type == typeof(Object)) type = ext == ".wav" ? typeof(AudioClip) : ext == ".png" ? typeof(Sprite) : typeof(GameObject);
            if (_cache.TryGetValue((file, type), out var cached) && cached) return cached;
            var name = Path.GetFileNameWithoutExtension(file);
            Object made = null;
            if (type == typeof(GameObject))
            {
                if (ext == ".wav" || ext == ".png") return null;
                Host.CreatingPrefab = true;
                try
                {
                    var go = new GameObject(name);
                    go.AddComponent<MeshFilter>().mesh = new Mesh { name = "Cube", primitive = PrimitiveType.Cube };
                    go.AddComponent<MeshRenderer>();
                    made = go;
                }
                finally { Host.CreatingPrefab = false; }
            }
            else if (type == typeof(AudioClip))
            {
                if (ext != ".wav") return null;
                made = AudioClip.FromWav(name, File.ReadAllBytes(file));
            }
            else if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture))
            {
                if (ext == ".wav") return null;
                made = type == typeof(Sprite) ? (Object)new Sprite { name = name } : new Texture2D(2, 2) { name = name };
            }
            else if (type == typeof(Material)) made = new Material((Shader)null) { name = name };
            else return null;
            _cache[(file, type)] = made;
            return made;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { loadType = t; }
    }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
    }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteAlways : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
        public bool isLoaded => !string.IsNullOrEmpty(name);
        public bool IsValid() => isLoaded;
        public GameObject[] GetRootGameObjects() =>
            Host_Roots();
        static GameObject[] Host_Roots() => Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null).Select(t => t.gameObject).ToArray();
    }
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCount => 1;
        public static Scene GetActiveScene() => Host.ActiveScene;
        public static void LoadScene(string name) => Host.RequestScene(name);
        public static void LoadScene(string name, LoadSceneMode mode) => Host.RequestScene(name);
        internal static void RaiseLoaded(Scene s) => sceneLoaded?.Invoke(s, LoadSceneMode.Single);
        internal static void ClearHandlers() => sceneLoaded = null;
    }
}
