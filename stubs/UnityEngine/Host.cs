// Stand-in for the engine's player loop (UnityEngine): the Host class plays the engine's part for
// the example and the tests. It keeps the scene's objects, runs frames (fixed steps, Start,
// Update, coroutines, LateUpdate, OnGUI, destroys, scene loads), feeds input and records what
// OnGUI drew. Not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly List<(Object obj, float time)> _destroys = new List<(Object, float)>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<GameObject> _pendingAwake = new List<GameObject>();
        static int _deferAwake;
        static string _pendingScene;
        static float _fixedAccumulator;

        internal static Scene ActiveScene = new Scene("");
        internal static bool CreatingPrefab;
        internal static bool Building => _deferAwake > 0;
        internal static bool InFixedStep;

        /// <summary>Each GUI.Label text of the last frame's OnGUI, in drawing order.</summary>
        public static readonly List<string> GuiLabels = new List<string>();
        /// <summary>Every Debug message printed, and each exception a game callback threw.</summary>
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool EchoLog = true;
        public static bool QuitRequested { get; internal set; }


        // ----- scenes and start -----
        public static void AddScene(string name, Action build) => _scenes[name] = build;

        public static void Boot(string firstScene)
        {
            try { Assembly.Load("Game"); } catch (Exception) { }
            var methods = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == StubAssembly.GetName().Name))
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, attr: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(p => p.attr != null).ToList();
            foreach (var p in methods.Where(p => p.attr.loadType == RuntimeInitializeLoadType.BeforeSceneLoad || p.attr.loadType == RuntimeInitializeLoadType.SubsystemRegistration))
                Call(null, p.m, null);
            LoadSceneNow(firstScene);
            foreach (var p in methods.Where(p => p.attr.loadType == RuntimeInitializeLoadType.AfterSceneLoad))
                Call(null, p.m, null);
        }

        /// <summary>Destroys every object, clears input, time and pending work, so each test starts clean.</summary>
        public static void Reset()
        {
            foreach (var go in _objects.ToArray()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            _objects.Clear(); _destroys.Clear(); _coroutines.Clear(); _pendingAwake.Clear();
            _pendingScene = null; _fixedAccumulator = 0; _deferAwake = 0;
            ActiveScene = new Scene("");
            GuiLabels.Clear(); Log.Clear(); Errors.Clear(); QuitRequested = false;
            Time.Reset(); Input.Reset(); Physics.Reset();
            SceneManager.ClearHandlers();
            Screen.SetResolution(1920, 1080, true);
            Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
            AudioListener.volume = 1f; AudioListener.pause = false;
            Debug.unityLogger.logEnabled = true;
        }

        internal static void RequestScene(string name) => _pendingScene = name;

        static void LoadSceneNow(string name)
        {
            if (!_scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var go in _objects.Where(g => !g.destroyed && g.transform.parent == null && !g.keptAcrossScenes).ToArray())
                DestroyNow(go);
            ActiveScene = new Scene(name);
            BeginBuild();
            try { build(); }
            catch (Exception e) { Errors.Add(e); Console.Error.WriteLine(e); }
            EndBuild();
            GuiLabels.Clear();
            SceneManager.RaiseLoaded(ActiveScene);
        }

        internal static void BeginBuild() => _deferAwake++;
        internal static void EndBuild()
        {
            if (--_deferAwake > 0) return;
            var list = _pendingAwake.ToArray();
            _pendingAwake.Clear();
            foreach (var go in list)
                if (!go.destroyed && go.activeInHierarchy) WakeObject(go);
        }

        // ----- objects -----
        internal static void Register(GameObject go)
        {
            if (go.isPrefab) return;
            _objects.Add(go);
            if (Building) _pendingAwake.Add(go);
        }
        internal static IEnumerable<GameObject> SceneObjects() => _objects.Where(g => !g.destroyed).ToArray();

        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (go.isPrefab || Building) return;
            if (go.activeInHierarchy && c is MonoBehaviour mb) Wake(mb);
        }

        static void WakeObject(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray()) Wake(mb);
        }
        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed) Send(mb, "OnEnable");
        }

        internal static Dictionary<GameObject, bool> ActiveStates(GameObject go)
        {
            var d = new Dictionary<GameObject, bool>();
            void Walk(Transform t) { d[t.gameObject] = t.gameObject.activeInHierarchy; foreach (var c in t.children) Walk(c); }
            Walk(go.transform);
            return d;
        }
        internal static void ActiveChanged(GameObject go, Dictionary<GameObject, bool> before)
        {
            if (go.isPrefab || Building) return;
            foreach (var kv in before)
            {
                var g = kv.Key;
                if (g.destroyed) continue;
                bool now = g.activeInHierarchy;
                if (now == kv.Value) continue;
                if (now) WakeObject(g);
                else
                {
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (mb.enabled) Send(mb, "OnDisable");
                        StopAllCoroutines(mb);
                    }
                }
            }
        }
        internal static void EnabledChanged(Behaviour b, bool wasActiveAndEnabled)
        {
            if (!(b is MonoBehaviour mb) || b.gameObject == null || b.gameObject.isPrefab || Building) return;
            bool now = b.isActiveAndEnabled;
            if (now == wasActiveAndEnabled) return;
            if (now) { if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); } Send(mb, "OnEnable"); }
            else Send(mb, "OnDisable");
        }

        internal static void ScheduleDestroy(Object obj, float delay) => _destroys.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToArray()) DestroyComponent(c, active);
                go.destroyed = true;
                go.transform._parent?.children.Remove(go.transform);
                _objects.Remove(go);
                Physics.Forget(go);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }
        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb && !c.gameObject.isPrefab)
            {
                if (active && mb.enabled) Send(mb, "OnDisable");
                if (mb.awoken) Send(mb, "OnDestroy");
                StopAllCoroutines(mb);
            }
            c.destroyed = true;
        }

        // ----- Instantiate -----
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) { var copy = (Object)Activator.CreateInstance(original.GetType(), true); CopyFields(original, copy, new Dictionary<Object, Object>()); copy.name = original.name + "(Clone)"; return copy; }
            var map = new Dictionary<Object, Object>();
            bool wasPrefab = CreatingPrefab;
            CreatingPrefab = false;
            BeginBuild();
            GameObject root;
            try
            {
                root = CloneTree(srcGo, map);
                foreach (var kv in map)
                    if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
                root.name = srcGo.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldStays);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally { CreatingPrefab = wasPrefab; }
            EndBuild();
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AddInternal(nc);
                nc.name = c.name;
                map[c] = nc;
            }
            if (src.transform is RectTransform srt)
            {
                var rt = new RectTransform();
                rt.gameObject = go;
                go.components[0] = rt;
                map[src.transform] = rt;
                CopyFields(srt, rt, map);
            }
            var t = go.transform;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform._parent = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        static readonly Assembly StubAssembly = typeof(Host).Assembly;
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (var type = src.GetType(); type != null && type != typeof(Component) && type != typeof(Object) && type != typeof(Transform); type = type.BaseType)
            {
                bool engineType = type.Assembly == StubAssembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engineType) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.Name == "awoken" || f.Name == "started") continue;
                    // Fields are copied as values. A class instance that is not an Object, array
                    // or List is shared by the original and the clone, unlike Unity, which gives
                    // the clone its own copy of a serializable class.
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return v;
        }

        // ----- messages -----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && !x.IsAbstract);
            // The engine's own types take no messages; the asset libraries' behaviours (PathFollower, PlayerController) do.
            if (m != null && m.DeclaringType.Assembly == StubAssembly && m.DeclaringType.Namespace.StartsWith("UnityEngine")) m = null;
            return _methods[(type, name)] = m;
        }

        internal static object Send(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            var result = Call(mb, m, ps.Length == 0 ? null : new[] { arg });
            if (result is IEnumerator e) StartCoroutine(mb, e);
            return result;
        }

        static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                var inner = e.InnerException ?? e;
                Errors.Add(inner);
                if (EchoLog) Console.Error.WriteLine(inner);
                return null;
            }
        }

        // ----- coroutines -----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            var co = new Coroutine { owner = mb };
            if (routine == null) { co.done = true; return co; }
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) _coroutines.Add(co);
            return co;
        }
        internal static void StopCoroutine(Coroutine co) { if (co != null) { co.done = true; _coroutines.Remove(co); } }
        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (var co in _coroutines.Where(c => c.owner == mb).ToArray()) StopCoroutine(co);
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Errors.Add(e); if (EchoLog) Console.Error.WriteLine(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case Coroutine other: co.waitFor = other; return;
                    default: return;
                }
            }
            co.done = true;
        }

        static void RunCoroutines()
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { _coroutines.Remove(co); continue; }
                if (co.waitFor != null && !co.waitFor.done) continue;
                co.waitFor = null;
                Advance(co);
                if (co.done) _coroutines.Remove(co);
            }
        }

        // ----- frames -----
        static IEnumerable<MonoBehaviour> Live() =>
            _objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => !m.destroyed).ToArray();

        static void ForEachRunning(string message)
        {
            foreach (var mb in Live())
                if (mb.started && mb.isActiveAndEnabled) Send(mb, message);
        }

        /// <summary>Runs one frame of dt seconds (real time; game time is scaled by Time.timeScale).</summary>
        public static void Step(float dt = 1f / 60f)
        {
            Time.BeginFrame(dt);
            _fixedAccumulator += Time.deltaTime;
            // Fixed steps cover the whole scaled frame time with no cap, so Step(1) at timeScale 1
            // runs 50 of them. Unity instead limits the time caught up in one frame to
            // Time.maximumDeltaTime.
            while (Time.timeScale > 0 && _fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                InFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                ForEachRunning("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                InFixedStep = false;
            }
            // Start runs after this frame's fixed steps, and FixedUpdate is sent only to started
            // behaviours, so a new behaviour gets no FixedUpdate in its first frame. Unity instead
            // calls Start before the first FixedUpdate.
            foreach (var mb in Live())
                if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
            ForEachRunning("Update");
            RunCoroutines();
            ForEachRunning("LateUpdate");
            GuiLabels.Clear();
            // OnGUI is sent once per frame here, unlike Unity, which calls it several times a
            // frame, once for each GUI event such as layout and repaint.
            ForEachRunning("OnGUI");
            foreach (var d in _destroys.ToArray())
                if (d.time <= Time.time) { _destroys.Remove(d); if (!d.obj.destroyed) DestroyNow(d.obj); }
            if (_pendingScene != null) { var s = _pendingScene; _pendingScene = null; LoadSceneNow(s); }
            Input.EndFrame();
            Time.frameCount++;
        }

        /// <summary>Runs frames of dt seconds until the given seconds of real time have passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / dt));
            for (int i = 0; i < frames && !QuitRequested; i++) Step(dt);
        }

        // ----- input -----
        public static void Press(KeyCode key) => Input.Press(key);
        public static void Press(string key) => Input.Press(Input.ToKeyCode(key));
        public static void Release(KeyCode key) => Input.Release(key);
        public static void Release(string key) => Input.Release(Input.ToKeyCode(key));
        /// <summary>Presses a key for one frame: down in the next frame, up in the one after.</summary>
        public static void Tap(KeyCode key) => Input.Tap(key);
        public static void Tap(string key) => Input.Tap(Input.ToKeyCode(key));
        public static void SetAxis(string axis, float value) => Input.SetAxis(axis, value);
        public static void PressMouse(int button) => Input.Press(KeyCode.Mouse0 + button);
        public static void ReleaseMouse(int button) => Input.Release(KeyCode.Mouse0 + button);
        public static void TapMouse(int button) => Input.Tap(KeyCode.Mouse0 + button);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutine waitFor;
        internal bool done;
    }
}
