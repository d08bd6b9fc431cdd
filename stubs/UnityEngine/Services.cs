// Stand-in for Unity's UnityEngine player services (Time, Debug, Application, Screen, Input, PlayerPrefs, JsonUtility, Resources): plain, file based.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This only moves when Advance runs, once per frame, so it stays fixed within a frame;
        /// Unity reads the real clock on each call.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static float levelStart;
        internal static void Advance(float dt)
        {
            frameCount++; unscaledDeltaTime = dt; deltaTime = dt * timeScale;
            unscaledTime += dt; time += deltaTime;
        }
    }

    public static class Debug
    {
        static string S(object o) => o == null ? "Null" : o.ToString();
        public static void Log(object message) => Host.Write(S(message));
        public static void LogWarning(object message) => Host.Write("Warning: " + S(message));
        public static void LogError(object message) => Host.Write("Error: " + S(message));
        public static void LogException(Exception e) => Engine.LogException(e);
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        public static string persistentDataPath => Host.PersistentDataPath;
        public static string streamingAssetsPath => Host.StreamingAssetsPath;
        /// <summary>
        /// This is fixed to Android, whatever machine runs the code.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.game.merge";
        public static int targetFrameRate { get; set; } = -1;
        public static bool quitRequested { get; internal set; }
        public static event Action quitting;
        /// <summary>
        /// This only writes a line through Host and opens nothing; Unity hands the link to the
        /// system.
        /// </summary>
        public static void OpenURL(string url) => Host.Write("OpenURL " + url);
        public static void Quit() { Host.Write("Application.Quit"); quitRequested = true; quitting?.Invoke(); Host.Quit(); }
        public static void CancelQuit() => quitRequested = false;
        public static void LoadLevel(string name) => UnityEngine.SceneManagement.SceneManager.LoadScene(name);
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        /// <summary>
        /// This is a fixed value, whatever the width and height set by SetResolution.
        /// </summary>
        public static float dpi => 320f;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static bool mouseNow, mouseBefore;
        internal static void Advance()
        {
            (before, now) = (now, before); now.Clear(); now.UnionWith(Host.KeysHeld);
            mouseBefore = mouseNow; mouseNow = Host.MouseHeld;
        }
        public static Vector3 mousePosition => Host.MousePosition;
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read as up; Unity reports all three
        /// mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int b) => b == 0 && mouseNow;
        public static bool GetMouseButtonDown(int b) => b == 0 && mouseNow && !mouseBefore;
        public static bool GetMouseButtonUp(int b) => b == 0 && !mouseNow && mouseBefore;
        public static bool GetKey(KeyCode k) => now.Contains(k);
        public static bool GetKeyDown(KeyCode k) => now.Contains(k) && !before.Contains(k);
        public static bool GetKeyUp(KeyCode k) => !now.Contains(k) && before.Contains(k);
        /// <summary>
        /// This is always 0 and no touches are simulated, so GetTouch below throws for every index.
        /// </summary>
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool simulateMouseWithTouches { get; set; } = true;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is a fixed string, the same on every run and machine; Unity gives a value tied to
        /// the device.
        /// </summary>
        public static string deviceUniqueIdentifier => "device-0000";
    }

    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints = new Dictionary<string, int>(); public Dictionary<string, float> floats = new Dictionary<string, float>(); public Dictionary<string, string> strings = new Dictionary<string, string>(); }
        static Store store; static string loadedFrom; static bool dirty;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Store S
        {
            get
            {
                if (store == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    store = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(loadedFrom)) ?? new Store() : new Store();
                }
                return store;
            }
        }
        static void Set<T>(Dictionary<string, T> d, string key, T v) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); d[key] = v; dirty = true; }
        public static void SetInt(string key, int value) => Set(S.ints, key, value);
        public static void SetString(string key, string value) => Set(S.strings, key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static void Save() { if (store == null) return; File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented)); dirty = false; }
        internal static void Flush() { if (dirty) Save(); }
    }

    public static class JsonUtility
    {
        sealed class UnityRules : DefaultContractResolver
        {
            static bool Core(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(ScriptableObject) || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(ValueType);
            internal static bool Ok(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
                if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Ok(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Ok(t.GetGenericArguments()[0]);
                if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
                return (t.Attributes & TypeAttributes.Serializable) != 0;
            }
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                var chain = new List<Type>(); for (var t = type; !Core(t); t = t.BaseType) chain.Insert(0, t);
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Ok(f.FieldType)) list.Add(f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms); p.Readable = true; p.Writable = !((FieldInfo)member).IsInitOnly; return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);
                if (c.DefaultCreator == null && !t.IsAbstract) c.DefaultCreator = () => Activator.CreateInstance(t, true);
                return c;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityRules(), ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore, ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (s, e) => { if (e.CurrentObject != e.ErrorContext.OriginalObject) e.ErrorContext.Handled = true; }
        };
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var o = JsonConvert.DeserializeObject(json, type, settings);
            if (o != null && !type.IsValueType) Placeholders.LightFill(o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
            Placeholders.LightFill(objectToOverwrite);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { var s = System.Text.Encoding.UTF8.GetString(data); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly string[] exts = { ".json", ".txt", ".bytes" };
        static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();
        /// <summary>
        /// Loads read loose files from a "Resources" folder beside the running program; FindFile
        /// tries .json, then .txt, then .bytes, unless one extension is given.
        /// </summary>
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        static string FindFile(string path, string ext = null)
        {
            foreach (var e in ext != null ? new[] { ext } : exts) { var f = Path.Combine(Root, path + e); if (File.Exists(f)) return f; }
            return null;
        }
        internal static string ReadText(string path, string ext = null) { var f = FindFile(path, ext); return f == null ? null : File.ReadAllText(f); }
        static string Leaf(string path) => path.Replace('\\', '/').Split('/').Last();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (type == typeof(TextAsset) || type == typeof(Object) && FindFile(path) != null)
            {
                var f = FindFile(path);
                return f == null ? null : new TextAsset(File.ReadAllBytes(f)) { name = Leaf(path) };
            }
            if (type == typeof(Object)) type = typeof(GameObject);
            if (cache.TryGetValue((type, path), out var o) && !Object.Dead(o)) return o;
            // A GameObject load never fails: any path gives a blank placeholder that is not placed
            // in the scene, carrying the scripts Host lists for it. Unity gives null when no asset
            // exists at the path.
            if (type == typeof(GameObject)) { var g = new GameObject(Leaf(path), true, false) { fill = true, blank = true }; Placeholders.Scripts(g, path, Leaf(path)); o = g; }
            else if (typeof(Component).IsAssignableFrom(type)) o = ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var text = ReadText(path, ".json");
                if (text == null) o = Placeholders.Asset(type, Leaf(path));
                else { var so = ScriptableObject.CreateInstance(type); so.name = Leaf(path); JsonUtility.FromJsonOverwrite(text, so); o = so; }
            }
            else if (type.IsAbstract) return null;
            else { o = (Object)Activator.CreateInstance(type, true); o.name = Leaf(path); }
            return cache[(type, path)] = o;
        }
    }
}
