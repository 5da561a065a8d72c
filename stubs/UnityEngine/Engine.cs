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
        static float _time, _deltaTime, _unscaledDeltaTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float fixedTime;
        public static int frameCount;
        public static float time => Host.InFixedStep ? fixedTime : _time;
        public static float deltaTime => Host.InFixedStep ? fixedDeltaTime : _deltaTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        internal static void BeginFrame(float dt)
        {
            _unscaledDeltaTime = dt;
            _deltaTime = dt * timeScale;
            _time += _deltaTime;
        }
        internal static void Reset()
        {
            _time = _deltaTime = _unscaledDeltaTime = fixedTime = 0;
            timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }

    public enum KeyCode
    {
        Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2,
        E = 101, F, G, H, L = 108, P = 112, Q, R,
        KeypadEnter = 271,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        Mouse0 = 323
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(),
            _up = new HashSet<KeyCode>(), _tapped = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode k) => _held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => _down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => _up.Contains(k);
        public static bool GetKeyDown(string name) => GetKeyDown(ToKeyCode(name));
        public static bool GetKeyUp(string name) => GetKeyUp(ToKeyCode(name));
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        /// <summary>
        /// An axis that was never set gives 0 here, unlike Unity, which throws an ArgumentException
        /// for an axis not defined in its input settings.
        /// </summary>
        public static float GetAxis(string name) => _axes.TryGetValue(name, out var v) ? v : 0f;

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
        }
    }

    public enum CursorLockMode { None, Locked }
    public enum CursorMode { ForceSoftware = 1 }
    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
        /// <summary>
        /// SetCursor does nothing here, unlike Unity, which replaces the mouse cursor with the
        /// texture.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
    }

    public enum FullScreenMode { FullScreenWindow = 1 }
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; }
    }
    public class Display
    {
        public static Display main { get; } = new Display();
        /// <summary>
        /// This always reports 1920 by 1080, unlike Unity, which gives the monitor's native
        /// resolution.
        /// </summary>
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    public static class Application
    {
        /// <summary>
        /// Quit only sets Host.QuitRequested, which ends Host.Run early, unlike Unity, which closes
        /// the player.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public class Logger
    {
        public bool logEnabled = true;
    }
    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();
        /// <summary>
        /// This is always true here; in Unity it is true only in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => true;
        static void Write(string kind, object message)
        {
            if (!unityLogger.logEnabled) return;
            var line = kind + message;
            Host.Log.Add(line);
            if (Host.EchoLog) Console.WriteLine(line);
        }
        public static void Log(object message) => Write("", message);
        public static void LogError(object message) => Write("Error: ", message);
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
        /// <summary>
        /// Every change is written to the file at once, unlike Unity, which writes to disk on Save
        /// or when the application quits.
        /// </summary>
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
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    /// <summary>Reads the project's Resources/ folder: each file there is a blank placeholder of the
    /// asked type named after the file (a prefab is a box, or the parts its file describes).</summary>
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
        }
        static readonly Dictionary<(string, Type), Object> _cache = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>
        /// This gives a blank object built from the file, not the asset Unity would load. A
        /// GameObject is a cube or the parts its JSON describes, and is never made from a .wav or
        /// .png. An AudioClip comes only from a .wav. A Sprite comes from any other file and holds
        /// no image.
        /// </summary>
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
            if (_cache.TryGetValue((file, type), out var cached) && cached) return cached;
            var name = Path.GetFileNameWithoutExtension(file);
            Object made = null;
            if (type == typeof(GameObject))
            {
                if (ext == ".wav" || ext == ".png") return null;
                Host.CreatingPrefab = true;
                try
                {
                    var text = File.ReadAllText(file);
                    if (text.Trim().Length > 0) made = Build(JsonDocument.Parse(text).RootElement, name, null);
                    else
                    {
                        var go = new GameObject(name);
                        go.AddComponent<MeshFilter>().mesh = new Mesh { name = "Cube", primitive = PrimitiveType.Cube };
                        go.AddComponent<MeshRenderer>();
                        made = go;
                    }
                }
                finally { Host.CreatingPrefab = false; }
            }
            else if (type == typeof(AudioClip))
            {
                if (ext != ".wav") return null;
                made = AudioClip.FromWav(name, File.ReadAllBytes(file));
            }
            else if (type == typeof(Sprite))
            {
                if (ext == ".wav") return null;
                made = new Sprite { name = name };
            }
            else return null;
            _cache[(file, type)] = made;
            return made;
        }

        /// <summary>A prefab described in its placeholder file, as JSON: {"components": {"Type":
        /// {"field": value}}, "children": [{"name": "...", "position": [x, y, z], "components": ...,
        /// "children": ...}]}. A Vector3 is [x, y, z], an enum its name, an object field a nested
        /// {"field": value}.</summary>
        static GameObject Build(JsonElement node, string name, Transform parent)
        {
            var go = new GameObject(node.TryGetProperty("name", out var n) ? n.GetString() : name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (node.TryGetProperty("position", out var p)) go.transform.localPosition = (Vector3)Value(p, typeof(Vector3));
            if (node.TryGetProperty("components", out var cs))
                foreach (var c in cs.EnumerateObject())
                    Assign(go.AddComponent(typeof(Object).Assembly.GetType("UnityEngine." + c.Name, true)), c.Value);
            if (node.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, null, go.transform);
            return go;
        }
        static void Assign(object target, JsonElement fields)
        {
            foreach (var f in fields.EnumerateObject())
            {
                var field = target.GetType().GetField(f.Name) ?? throw new ArgumentException("no field " + f.Name + " in " + target.GetType().Name);
                field.SetValue(target, Value(f.Value, field.FieldType));
            }
        }
        static object Value(JsonElement v, Type t)
        {
            if (t == typeof(Vector3)) return new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle());
            if (t.IsEnum) return Enum.Parse(t, v.GetString());
            if (v.ValueKind != JsonValueKind.Object) return v.Deserialize(t);
            var o = Activator.CreateInstance(t);
            Assign(o, v);
            return o;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { loadType = t; }
    }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, SubsystemRegistration = 4 }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute { public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type t) { m_Type0 = t; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
    }
    public enum LoadSceneMode { Single }
    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => Host.ActiveScene;
        public static void LoadScene(string name) => Host.RequestScene(name);
        internal static void RaiseLoaded(Scene s) => sceneLoaded?.Invoke(s, LoadSceneMode.Single);
        internal static void ClearHandlers() => sceneLoaded = null;
    }
}
