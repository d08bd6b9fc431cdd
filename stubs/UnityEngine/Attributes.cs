// Stand-in for Unity's UnityEngine attributes, scene management, audio mixer, analytics and serialization helpers: plain markers and plain calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } public ContextMenu(string itemName, bool isValidateFunction) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string name, string function) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public readonly Type[] types; public RequireComponent(Type t) { types = new[] { t }; } public RequireComponent(Type t, Type t2) { types = new[] { t, t2 }; } public RequireComponent(Type t, Type t2, Type t3) { types = new[] { t, t2, t3 }; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)] public sealed class ImageEffectOpaque : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public string oldName { get; } public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; } }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => name != null;
        public bool IsValid() => name != null;
        public string path => "Assets/Scenes/" + name + ".unity";
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() { var n = name; return Engine.roots.Where(r => !r.destroyed && !r.dontDestroy && n == Host.CurrentScene).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => (name ?? "").GetHashCode();
    }
    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => Host.sceneOrder.Count;
        public static Scene GetActiveScene() => new Scene { name = Host.CurrentScene, buildIndex = Host.CurrentIndex };
        public static Scene GetSceneByName(string n) => n == Host.CurrentScene ? GetActiveScene() : default;
        public static Scene GetSceneAt(int i) => GetActiveScene();
        public static bool SetActiveScene(Scene s) => true;
        static string NameOf(int index) => index >= 0 && index < Host.sceneOrder.Count ? Host.sceneOrder[index] : "#" + index;
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);
        public static void LoadScene(int index) => LoadSceneAsync(NameOf(index));
        public static void LoadScene(int index, LoadSceneMode mode) => LoadSceneAsync(NameOf(index));
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            Host.pendingScene = sceneName; Host.pendingOps.Add(op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(NameOf(index), mode);
        public static AsyncOperation UnloadSceneAsync(string sceneName) { var op = new AsyncOperation(); op.Done(); return op; }
        internal static void RaiseLoaded()
        {
            var s = GetActiveScene();
            try { activeSceneChanged?.Invoke(default, s); sceneLoaded?.Invoke(s, LoadSceneMode.Single); } catch (Exception e) { Engine.LogException(e); }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name };
        public AudioMixerGroup[] FindMatchingGroups(string path) => new AudioMixerGroup[0];
        public void TransitionToSnapshots(AudioMixerSnapshot[] s, float[] w, float t) { }
    }
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }
        public static AudioMixerSnapshot current { get; private set; }
        public void TransitionTo(float timeToReach) => current = this;
    }
    public class AudioMixerGroup : Object { public AudioMixer audioMixer { get; set; } }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
        public static AnalyticsResult CustomEvent(string name) => AnalyticsResult.Ok;
        public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data) => AnalyticsResult.Ok;
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency) => AnalyticsResult.Ok;
    }
    public static class AnalyticsEvent
    {
        public static AnalyticsResult Custom(string name, IDictionary<string, object> data = null) => AnalyticsResult.Ok;
    }
}
