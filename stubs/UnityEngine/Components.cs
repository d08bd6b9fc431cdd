// Stand-in for Unity's UnityEngine built-in components and assets (Camera, renderers, sprites, audio, Animator): they hold values, draw and play nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 6.4f;
        public static Camera main
        {
            get
            {
                // Unlike Unity, which returns null unless an enabled camera is tagged MainCamera,
                // this falls back to any active camera and then creates a new tagged one.
                var c = (Camera)Engine.FindObjects(typeof(Camera), false).FirstOrDefault(x => ((Camera)x).tag == "MainCamera") ?? (Camera)Engine.FindObjects(typeof(Camera), false).FirstOrDefault();
                if (c != null) return c;
                var g = new GameObject("Main Camera") { tag = "MainCamera" };
                g.transform.localPosition = new Vector3(0, 0, -10);
                return g.AddComponent<Camera>();
            }
        }
        /// <summary>
        /// Setting aspect does nothing here; Unity's setter overrides the ratio taken from the
        /// screen.
        /// </summary>
        public float aspect { get => (float)pixelWidth / pixelHeight; set { } }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        float HalfW => orthographicSize * aspect;
        /// <summary>
        /// Maps as an unrotated orthographic camera whatever the camera's settings, unlike Unity,
        /// which applies its full projection and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / pixelWidth * 2 - 1) * HalfW, c.y + (p.y / pixelHeight * 2 - 1) * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(((p.x - c.x) / HalfW + 1) / 2 * pixelWidth, ((p.y - c.y) / orthographicSize + 1) / 2 * pixelHeight, p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z));
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
    public class MeshRenderer : Renderer { }

    public struct SortingLayer
    {
        /// <summary>
        /// Always 0 here, where Unity returns the value of the named sorting layer.
        /// </summary>
        public static int GetLayerValueFromName(string name) => 0;
    }

    public class Texture : Object
    {
        public int width { get; set; } = 2;
        public int height { get; set; } = 2;
    }
    public class Texture2D : Texture
    {
        Color[] pixels = new Color[4];
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[Math.Max(0, width * height)]; }
        public void SetPixels(Color[] c) { pixels = (Color[])c.Clone(); }
        public void Apply() { }
    }
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 2;
        public int frequency { get; set; } = 44100;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
    }
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true and time stays at 0 until Stop; Unity advances time and stops at
        /// the end of a non-looping clip.
        /// </summary>
        public void Play() { isPlaying = true; time = 0; }
        public void Stop() { isPlaying = false; time = 0; }
        /// <summary>
        /// Plays nothing here; Unity plays the clip once on top of the current sound.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
    }

    public class RuntimeAnimatorController : Object { }
    public class Motion : Object { }
    public class AnimationClip : Motion
    {
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        public int shortNameHash => hash;
        public int fullPathHash { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == hash || Animator.StringToHash(name) == fullPathHash || resting && name.EndsWith("idle", StringComparison.OrdinalIgnoreCase);
        internal bool resting;
    }

    // Animations take no time: a trigger or Play(name) holds the state of that name for the rest of the frame and the next;
    // otherwise the animator rests in "End" (and answers IsName true for the resting "...idle" states).
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<int, object> values = new Dictionary<int, object>();
        int stateHash, stateUntil = -1;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isInitialized => true;
        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261; foreach (char ch in name ?? "") h = (h ^ ch) * 16777619;
                lock (names) names[h] = name; return h;
            }
        }
        bool InState => Time.frameCount <= stateUntil;
        void Enter(int hash) { stateHash = hash; stateUntil = Time.frameCount + 1; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            if (InState)
            {
                names.TryGetValue(stateHash, out var n);
                return new AnimatorStateInfo { hash = stateHash, fullPathHash = StringToHash("Base Layer." + n) };
            }
            return new AnimatorStateInfo { hash = StringToHash("End"), fullPathHash = StringToHash("Base Layer.End"), resting = true };
        }
        public void SetTrigger(string name) => Enter(StringToHash(name));
        public void SetTrigger(int id) => Enter(id);
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Enter(StringToHash(stateName));
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => Enter(stateNameHash);
        public void Rebind() { stateUntil = -1; values.Clear(); }
        public void Update(float deltaTime) { }
        public void StopPlayback() { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public MainModule main => new MainModule(this);
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            /// <summary>
            /// Always 0 here; Unity returns the system's configured duration.
            /// </summary>
            public float duration => 0f;
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        static Vector3 ToWorld(Camera cam, Vector2 screen, float z) => cam == null ? new Vector3(screen.x, screen.y, z) : cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, z - cam.transform.position.z));
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(ToWorld(cam, screenPoint, rect.position.z));
            return true;
        }
    }
}
