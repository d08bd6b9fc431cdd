// Stand-in for the Unity player itself: the host drives frames, loads the registered scenes and feeds input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        static readonly Dictionary<string, Type[]> scenes = new Dictionary<string, Type[]>();
        internal static readonly List<string> sceneOrder = new List<string>();
        internal static string pendingScene;
        internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();

        public static readonly Dictionary<string, int> ArrayLengths = new Dictionary<string, int>();
        public static int DefaultArrayLength = 16;
        public static readonly Dictionary<string, Type[]> PrefabScripts = new Dictionary<string, Type[]>(); // "Type.field" or Resources path -> scripts its absent prefab carried
        public static readonly HashSet<string> StartsActive = new HashSet<string>(), StartsInactive = new HashSet<string>();
        public static readonly Dictionary<string, string> Names = new Dictionary<string, string>();   // "Type.field" -> the name the scene gave that object
        public static readonly Dictionary<string, Func<Component, object>> FieldValues = new Dictionary<string, Func<Component, object>>(); // "Type.field" -> the value the scene gave it (when still unset)
        static string persistent, streaming;
        /// <summary>
        /// Unity's Application.persistentDataPath points at a per-user folder chosen by the
        /// platform; this stub instead defaults to a save folder beside the program, and it creates
        /// the directory each time the path is set, including on the first read.
        /// </summary>
        public static string PersistentDataPath { get { if (persistent == null) PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "save"); return persistent; } set { persistent = value; Directory.CreateDirectory(value); } }
        /// <summary>
        /// Unity's Application.streamingAssetsPath is the StreamingAssets folder inside the project
        /// or the built data; this stub defaults to a folder of that name beside the program and
        /// creates it whenever the path is set.
        /// </summary>
        public static string StreamingAssetsPath { get { if (streaming == null) StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); return streaming; } set { streaming = value; Directory.CreateDirectory(value); } }
        public static Action<string> Log = Console.WriteLine;
        public static Vector3 MousePosition;
        public static bool MouseHeld;
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        public static string CurrentScene { get; private set; } = "";
        internal static int CurrentIndex => sceneOrder.IndexOf(CurrentScene);

        internal static void Write(string line) { try { Log?.Invoke(line); } catch (Exception) { } }

        public static void RegisterScene(string name, params Type[] rootScripts)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = rootScripts;
        }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var types)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            Engine.DestroyScene();
            CurrentScene = name; Time.levelStart = Time.time;
            var made = new List<Component>();
            foreach (var t in types)
            {
                var go = new GameObject(t.Name) { fill = true, blank = true };
                go.m_Active = false;
                made.Add(Engine.AddComponent(go, t, true, false, false));
            }
            foreach (var c in made) Placeholders.Fill(c, c.gameObject, true);
            foreach (var c in made) Engine.SetActive(c.gameObject, true);
            UnityEngine.SceneManagement.SceneManager.RaiseLoaded();
        }

        public static void Frame(float dt)
        {
            Time.Advance(dt);
            Input.Advance();
            Engine.Frame();
            if (pendingScene != null)
            {
                var s = pendingScene; pendingScene = null;
                var ops = pendingOps.ToArray(); pendingOps.Clear();
                LoadScene(s);
                foreach (var op in ops) op.Done();
            }
            PlayerPrefs.Flush();
        }

        public static void Run(float seconds, float dt = 1f / 30f)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / dt));
            for (int i = 0; i < n; i++) Frame(dt);
        }

        public static IEnumerable<GameObject> AllObjects() => Engine.AllObjects();
        public static string PathOf(GameObject go) => Engine.PathOf(go);

        static bool quit;
        public static void Quit()
        {
            if (quit) return; quit = true;
            PlayerPrefs.Save();
            Engine.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
        public static void Pause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);
    }
}
