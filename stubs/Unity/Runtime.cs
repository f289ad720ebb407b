// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): the player loop that the
// host steps frame by frame (lifecycle, coroutines, destruction), time, input, logging, application
// data, screen, resources, JSON and scenes that the host registers by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The player loop. The host calls Step once a frame; the game's scripts are called as the
    /// engine calls them: Awake when first active, Start before the first Update, Update, then
    /// coroutines, then end-of-frame waits and destruction.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int loading;
        static bool inFrame;

        internal static SceneData SceneForNewObjects { get { return SceneManager.building ?? SceneManager.active; } }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            inFrame = true;
            Time.Advance(deltaTime);
            SceneManager.ProcessPending();

            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in components.ToArray())
                {
                    if (c.started || !c.enabledNow || c.destroyed) continue;
                    c.started = any = true;
                    if (Call(c, "Start") is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
                }
            }
            // Only Start and Update are called in this stub. LateUpdate, FixedUpdate and the other
            // per-frame messages are never sent, unlike Unity, which calls LateUpdate after every
            // Update each frame and FixedUpdate on its physics steps.
            foreach (Component c in components.ToArray())
                if (c.started && c.enabledNow && !c.destroyed) Call(c, "Update");
            RunRoutines(false);
            RunRoutines(true);
            inFrame = false;
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames of deltaTime until seconds of game time have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += deltaTime) Step(deltaTime);
        }

        /// <summary>Runs frames until done() holds or maxSeconds have passed; returns done().</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds = 30f, float deltaTime = 1f / 30f)
        {
            for (float t = 0f; t < maxSeconds && !done(); t += deltaTime) Step(deltaTime);
            return done();
        }

        /// <summary>Host: keeps a GameObject out of the scene as a prefab: it never wakes, and
        /// Instantiate makes live copies of it. Call it before adding the prefab's components.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.scene = SceneManager.prefabs;
            return go;
        }

        internal static List<T> Live<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[key] = m;
        }

        internal static object Call(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            return m == null ? null : Call(c, m);
        }

        internal static object Call(Component c, MethodInfo m)
        {
            try
            {
                return m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Wakes and enables, or disables, the scripts of an object and its children to
        /// match their active and enabled state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (loading > 0 || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (!c.awoken && go.activeInHierarchy)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
                if (go.destroyed) return;
                bool on = c.awoken && !c.destroyed && go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
                if (on == c.enabledNow) continue;
                c.enabledNow = on;
                Call(c, on ? "OnEnable" : "OnDisable");
                if (!go.activeInHierarchy && c is MonoBehaviour mb) StopCoroutines(mb, null, null);
            }
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (!inFrame) DestroyNow(obj);
            else if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the Transform component is not permitted.");
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.owner.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
                obj.OnObjectDestroyed();
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.destroyed = true;
            objects.Remove(go);
            go.OnObjectDestroyed();
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.enabledNow)
            {
                c.enabledNow = false;
                Call(c, "OnDisable");
            }
            if (c.awoken) Call(c, "OnDestroy");
            if (c is MonoBehaviour mb) StopCoroutines(mb, null, null);
            c.destroyed = true;
            components.Remove(c);
            c.OnObjectDestroyed();
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.Root.scene = SceneManager.dontDestroy;
        }

        /// <summary>Instantiate: copies a GameObject with its children and components, pointing every
        /// reference and listener that led inside the original at the copy; other objects copy themselves.</summary>
        internal static Object Clone(Object original, Transform parent, bool underParent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.Copy();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (object c in map.Values.ToArray())
                if (c is Component) Remap(c, map);
            Transform t = copy.transform;
            t.parentT = null;
            if (underParent && parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }
            else
            {
                copy.scene = SceneManager.active;
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
                t.localScale = source.transform.lossyScale;
            }
            Refresh(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(true) { name = source.name, layer = source.layer, tag = source.tag, active = source.active };
            map[source] = go;
            objects.Add(go);
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                var copy = (Component)c.ShallowCopy();
                copy.owner = go;
                copy.awoken = copy.started = copy.enabledNow = false;
                map[c] = copy;
                go.components.Add(copy);
                if (copy is Transform ct)
                {
                    ct.children = new List<Transform>();
                    go.transform = ct;
                }
                else components.Add(copy);
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.parentT = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static void Remap(object target, Dictionary<object, object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Transform)) continue;
                // Every reference field is remapped, private and [NonSerialized] fields included,
                // along with plain delegate fields. This is unlike Unity, whose Instantiate
                // carries over and remaps only serialized fields.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsValueType) continue;
                    object v = f.GetValue(target);
                    object nv = MapValue(v, map);
                    if (!ReferenceEquals(v, nv)) f.SetValue(target, nv);
                }
            }
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object MapValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            // A listener set on an object inside the original calls that object's copy.
            if (v is Delegate d && d.Target != null && map.TryGetValue(d.Target, out object target))
                return Delegate.CreateDelegate(d.GetType(), target, d.Method);
            if (v is Object || v is string || v is Delegate || v is Type) return v;
            Type type = v.GetType();
            if (v is Array array)
            {
                var copy = (Array)array.Clone();
                map[v] = copy;
                if (!type.GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[v] = copy;
                foreach (object item in (IList)v) copy.Add(MapValue(item, map));
                return copy;
            }
            if (type.IsSerializable && type.IsClass && type.Assembly != typeof(object).Assembly)
            {
                object copy = memberwiseClone.Invoke(v, null);
                map[v] = copy;
                Remap(copy, map);
                return copy;
            }
            return v;
        }

        // Coroutines

        internal sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator root;
            public Coroutine handle;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public bool done, endOfFrame;
            public int readyFrame;
            public double resumeAt = -1, resumeAtReal = -1;
            public CustomYieldInstruction custom;
            public Coroutine waitFor;
            public AsyncOperation operation;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, root = routine };
            r.handle = new Coroutine(r);
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine handle)
        {
            foreach (Routine r in routines.ToArray())
                if (r.owner == (object)owner && ((routine == null && handle == null) || r.root == routine || r.handle == handle))
                    Finish(r);
        }

        static void Finish(Routine r)
        {
            r.done = true;
            routines.Remove(r);
        }

        static void Advance(Routine r)
        {
            while (!r.done)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(r);
                    return;
                }
                if (r.done) return;
                if (!more)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) Finish(r);
                    continue;
                }
                object y = top.Current;
                r.readyFrame = Time.frameCount + 1;
                r.endOfFrame = false;
                r.resumeAt = r.resumeAtReal = -1;
                r.custom = null;
                r.waitFor = null;
                r.operation = null;
                switch (y)
                {
                    case WaitForSeconds w: r.resumeAt = Time.timeExact + w.seconds; return;
                    case WaitForSecondsRealtime w: r.resumeAtReal = Time.realtimeExact + w.waitTime; return;
                    case WaitForEndOfFrame _:
                        r.endOfFrame = true;
                        if (inFrame) r.readyFrame = Time.frameCount;
                        return;
                    case CustomYieldInstruction c: r.custom = c; return;
                    case IEnumerator nested: r.stack.Push(nested); continue;
                    case Coroutine c: r.waitFor = c; return;
                    case AsyncOperation op: r.operation = op; return;
                    default: return;
                }
            }
        }

        static bool Ready(Routine r, bool endOfFrame)
        {
            return !r.done && r.endOfFrame == endOfFrame && Time.frameCount >= r.readyFrame
                && (r.resumeAt < 0 || Time.timeExact + 1e-5 >= r.resumeAt)
                && (r.resumeAtReal < 0 || Time.realtimeExact + 1e-5 >= r.resumeAtReal)
                && (r.custom == null || !r.custom.keepWaiting)
                && (r.waitFor == null || r.waitFor.routine.done)
                && (r.operation == null || r.operation.isDone);
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.owner.destroyed) Finish(r);
                else if (Ready(r, endOfFrame)) Advance(r);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Engine.Routine routine;

        internal Coroutine(Engine.Routine routine) { this.routine = routine; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        double until = -1;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeExact + waitTime;
                if (Time.realtimeExact < until) return true;
                until = -1;
                return false;
            }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> handlers;

        public bool isDone { get; private set; }

        /// <summary>A handler added after the operation is done is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else handlers += value;
            }
            remove { handlers -= value; }
        }

        internal void Complete()
        {
            isDone = true;
            handlers?.Invoke(this);
            handlers = null;
        }
    }

    public static class Time
    {
        internal static double timeExact, realtimeExact;

        public static float deltaTime { get; private set; } = 1f / 60f;
        public static float time { get { return (float)timeExact; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            timeExact += deltaTime;
            // Real time advances by the same dt as game time, and deltaTime is never scaled.
            // WaitForSecondsRealtime therefore counts stepped frames, unlike Unity, where real
            // time follows the wall clock and deltaTime follows Time.timeScale.
            realtimeExact += dt;
        }
    }

    /// <summary>Input as the host sets it for the next frame.</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], heldBefore = new bool[3];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) { return held[button]; }

        public static bool GetMouseButtonDown(int button) { return held[button] && !heldBefore[button]; }

        public static bool GetMouseButtonUp(int button) { return !held[button] && heldBefore[button]; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>Host: holds or releases a mouse button from the next frame on.</summary>
        public static void SetMouseButton(int button, bool down) { held[button] = down; }

        /// <summary>Host: the key goes down in the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        internal static void EndFrame()
        {
            Array.Copy(held, heldBefore, held.Length);
            keysDown.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }

        public static void LogWarning(object message) { Write(LogType.Warning, message); }

        public static void LogError(object message) { Write(LogType.Error, message); }

        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Set by the host; the engine's default is a folder of the user's.</summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

        /// <summary>The game's bundle identifier, set by the host as the player settings give it.</summary>
        public static string identifier { get; set; }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only these eleven languages are recognised. Any other UI culture, such as
                // Japanese or Chinese, gives Unknown in this stub, unlike Unity, which names many
                // more languages.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "es": return SystemLanguage.Spanish;
                    case "ca": return SystemLanguage.Catalan;
                    case "eu": return SystemLanguage.Basque;
                    case "de": return SystemLanguage.German;
                    case "fr": return SystemLanguage.French;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "uk": return SystemLanguage.Ukrainian;
                    case "pl": return SystemLanguage.Polish;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>
        /// This stub only logs the address, unlike Unity, which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        /// <summary>
        /// The stack trace passed to listeners is always empty in this stub, unlike Unity, which
        /// supplies one for errors and exceptions.
        /// </summary>
        internal static void Raise(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size stays fixed at 1280 by 720 until SetResolution is called, unlike Unity, which
        /// reports the real window or display size.
        /// </summary>
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        /// <summary>
        /// The fullscreen argument is ignored in this stub, unlike Unity, which also switches the
        /// fullscreen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SystemInfo
    {
        /// <summary>The machine's memory in megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }

    /// <summary>Assets in the Resources folder beside the program: text files as TextAsset, WAV
    /// files as AudioClip, PNG and JPG files as Texture2D.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path)) return LoadFile(file);
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(LoadFile).OfType<T>().ToArray();
        }

        static Object LoadFile(string file)
        {
            if (loaded.TryGetValue(file, out Object asset)) return asset;
            string name = Path.GetFileNameWithoutExtension(file);
            // Only .wav and .json files load here. Any other extension, .txt, .bytes, .png and
            // .jpg included, gives null, unlike Unity, which imports text files as TextAsset and
            // images as Texture2D.
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".wav": asset = AudioClip.FromWav(name, File.ReadAllBytes(file)); break;
                case ".json":
                    asset = new TextAsset(File.ReadAllText(file));
                    break;
                default: return null;
            }
            asset.name = name;
            return loaded[file] = asset;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json with IncludeFields fills public fields and public properties but leaves
        /// private [SerializeField] fields unset. Unity's JsonUtility does the opposite: it fills
        /// serialized private fields and ignores properties.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public string name;
        public int buildIndex = -1;
    }

    public struct Scene
    {
        internal SceneData data;

        public string name { get { return data?.name; } }

        public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }

        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return Engine.objects.Where(o => o.transform.parent == null && o.scene == d).ToArray();
        }
    }

    public enum LoadSceneMode { Single, Additive }

    /// <summary>Scenes are built by the host: it registers each scene's builder by name, and the
    /// order of registration gives the build index. A load runs at the start of the next frame.</summary>
    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> registered = new List<KeyValuePair<string, Action>>();
        static readonly Queue<Tuple<int, LoadSceneMode, AsyncOperation>> pending = new Queue<Tuple<int, LoadSceneMode, AsyncOperation>>();
        static readonly List<SceneData> open = new List<SceneData>();
        internal static SceneData active = new SceneData { name = "" }, building;
        internal static readonly SceneData dontDestroy = new SceneData { name = "DontDestroyOnLoad" };
        internal static readonly SceneData prefabs = new SceneData { name = "Prefabs" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host: registers the builder of a scene, which creates its objects.</summary>
        public static void Register(string name, Action build)
        {
            int index = registered.FindIndex(s => s.Key == name);
            if (index < 0) registered.Add(new KeyValuePair<string, Action>(name, build));
            else registered[index] = new KeyValuePair<string, Action>(name, build);
        }

        public static Scene GetActiveScene() { return new Scene { data = active }; }

        public static Scene GetSceneByName(string name)
        {
            return new Scene { data = open.LastOrDefault(s => s.name == name) };
        }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }

        public static void LoadScene(int sceneBuildIndex) { Queue(sceneBuildIndex, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Queue(registered.FindIndex(s => s.Key == sceneName), mode, sceneName);
        }

        static AsyncOperation Queue(int index, LoadSceneMode mode, string sceneName = null)
        {
            if (index < 0 || index >= registered.Count)
            {
                Debug.LogError("Scene '" + (sceneName ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var operation = new AsyncOperation();
            pending.Enqueue(Tuple.Create(index, mode, operation));
            return operation;
        }

        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            foreach (GameObject go in sourceScene.GetRootGameObjects()) go.scene = destinationScene.data;
            open.Remove(sourceScene.data);
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var load = pending.Dequeue();
                if (load.Item2 == LoadSceneMode.Single)
                {
                    foreach (GameObject go in Engine.objects.ToArray())
                        if (go.transform.parent == null && go.scene != dontDestroy && go.scene != prefabs) Engine.DestroyNow(go);
                    open.Clear();
                }
                var scene = new SceneData { name = registered[load.Item1].Key, buildIndex = load.Item1 };
                open.Add(scene);
                if (load.Item2 == LoadSceneMode.Single) active = scene;
                building = scene;
                Engine.loading++;
                try
                {
                    registered[load.Item1].Value();
                }
                finally
                {
                    Engine.loading--;
                    building = null;
                }
                foreach (GameObject root in new Scene { data = scene }.GetRootGameObjects()) Engine.Refresh(root);
                sceneLoaded?.Invoke(new Scene { data = scene }, load.Item2);
                load.Item3.Complete();
            }
        }
    }
}
