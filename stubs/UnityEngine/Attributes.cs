// Stand-in for Unity's UnityEngine attributes, scene management, audio mixer, analytics and serialization helpers: plain markers and plain calls.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public readonly Type[] types; public RequireComponent(Type t) { types = new[] { t }; } public RequireComponent(Type t, Type t2) { types = new[] { t, t2 }; } public RequireComponent(Type t, Type t2, Type t3) { types = new[] { t, t2, t3 }; } }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public string oldName { get; } public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; } }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        /// <summary>
        /// Scenes are equal here when their names match; Unity compares scene handles, so two loads
        /// of one scene differ there.
        /// </summary>
        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => (name ?? "").GetHashCode();
    }
    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() => new Scene { name = Host.CurrentScene, buildIndex = Host.CurrentIndex };
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        /// <summary>
        /// The mode is ignored and only Single exists here; Unity can also load scenes additively.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            Host.pendingScene = sceneName; Host.pendingOps.Add(op);
            return op;
        }
        internal static void RaiseLoaded()
        {
            var s = GetActiveScene();
            try { activeSceneChanged?.Invoke(default, s); sceneLoaded?.Invoke(s, LoadSceneMode.Single); } catch (Exception e) { Engine.LogException(e); }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public static AudioMixerSnapshot current { get; private set; }
        /// <summary>
        /// timeToReach is ignored and the switch is immediate, while Unity blends the mixer over
        /// that time.
        /// </summary>
        public void TransitionTo(float timeToReach) => current = this;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }
}
