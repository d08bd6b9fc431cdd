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
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - levelStart;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => time;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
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
        public static bool isDebugBuild => false;
        public static bool developerConsoleVisible { get; set; }
        public static void Log(object message) => Host.Write(S(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Host.Write("Warning: " + S(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Host.Write("Error: " + S(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception e) => Engine.LogException(e);
        public static void LogException(Exception e, Object context) => Engine.LogException(e);
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + S(message)); }
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0f) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c = default, float d = 0f) { }
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Application
    {
        public static string persistentDataPath => Host.PersistentDataPath;
        public static string streamingAssetsPath => Host.StreamingAssetsPath;
        public static string dataPath => AppContext.BaseDirectory;
        public static string temporaryCachePath => Path.GetTempPath();
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.game.merge";
        public static string bundleIdentifier => identifier;
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string unityVersion => "2018.4.0f1";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool quitRequested { get; internal set; }
        public static event Action quitting;
        public static void OpenURL(string url) => Host.Write("OpenURL " + url);
        public static void Quit() { Host.Write("Application.Quit"); quitRequested = true; quitting?.Invoke(); Host.Quit(); }
        public static void Quit(int exitCode) => Quit();
        public static void CancelQuit() => quitRequested = false;
        public static void LoadLevel(string name) => UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => UnityEngine.SceneManagement.SceneManager.LoadScene(index);
        public static string loadedLevelName => Host.CurrentScene;
        public static int loadedLevel => Host.CurrentIndex;
    }

    public struct Resolution { public int width, height, refreshRate; }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static float dpi => 320f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, bool full, int refreshRate) => SetResolution(w, h, full);
        public static void SetResolution(int w, int h, FullScreenMode mode) => SetResolution(w, h, mode != FullScreenMode.Windowed);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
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
        public static bool GetMouseButton(int b) => b == 0 && mouseNow;
        public static bool GetMouseButtonDown(int b) => b == 0 && mouseNow && !mouseBefore;
        public static bool GetMouseButtonUp(int b) => b == 0 && !mouseNow && mouseBefore;
        public static bool GetKey(KeyCode k) => now.Contains(k);
        public static bool GetKeyDown(KeyCode k) => now.Contains(k) && !before.Contains(k);
        public static bool GetKeyUp(KeyCode k) => !now.Contains(k) && before.Contains(k);
        public static bool GetKey(string k) => Enum.TryParse<KeyCode>(k, true, out var c) && GetKey(c);
        public static bool GetKeyDown(string k) => Enum.TryParse<KeyCode>(k, true, out var c) && GetKeyDown(c);
        public static bool GetKeyUp(string k) => Enum.TryParse<KeyCode>(k, true, out var c) && GetKeyUp(c);
        public static bool anyKey => now.Count > 0 || mouseNow;
        public static bool anyKeyDown => now.Except(before).Any() || GetMouseButtonDown(0);
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported => true;
        public static Vector3 acceleration => Vector3.zero;
        public static float GetAxis(string axis) => 0f;
        public static float GetAxisRaw(string axis) => 0f;
        public static bool GetButton(string b) => false;
        public static bool GetButtonDown(string b) => false;
        public static bool GetButtonUp(string b) => false;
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
        public static string deviceUniqueIdentifier => "device-0000";
        public static string deviceModel => "Android Device";
        public static string deviceName => "Android";
        public static string operatingSystem => "Android OS 9";
        public static int systemMemorySize => 4096;
        public static string graphicsDeviceName => "None";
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
        public static void SetFloat(string key, float value) => Set(S.floats, key, value);
        public static void SetString(string key, string value) => Set(S.strings, key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static void DeleteKey(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); dirty = true; }
        public static void DeleteAll() { S.ints.Clear(); S.floats.Clear(); S.strings.Clear(); dirty = true; }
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
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public static class Resources
    {
        static readonly string[] exts = { ".json", ".txt", ".bytes" };
        static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        static string FindFile(string path, string ext = null)
        {
            foreach (var e in ext != null ? new[] { ext } : exts) { var f = Path.Combine(Root, path + e); if (File.Exists(f)) return f; }
            return null;
        }
        internal static string ReadText(string path, string ext = null) { var f = FindFile(path, ext); return f == null ? null : File.ReadAllText(f); }
        static string Leaf(string path) => path.Replace('\\', '/').Split('/').Last();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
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
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(TextAsset));
        public static Object[] LoadAll(string path, Type type)
        {
            if (type != typeof(TextAsset) && type != typeof(Object)) return new Object[0];
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Where(f => exts.Contains(Path.GetExtension(f))).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (Object)new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type) { var r = new ResourceRequest { asset = Load(path, type) }; r.Done(); return r; }
        public static AsyncOperation UnloadUnusedAssets() { var a = new AsyncOperation(); a.Done(); return a; }
        public static void UnloadAsset(Object o) { }
    }
}
