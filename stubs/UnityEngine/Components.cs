// Stand-in for Unity's UnityEngine built-in components and assets (Camera, renderers, sprites, audio, Animator): they hold values, draw and play nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public class Camera : Behaviour
    {
        public float orthographicSize = 6.4f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
        public bool orthographic = true;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        public static Camera main
        {
            get
            {
                var c = (Camera)Engine.FindObjects(typeof(Camera), false).FirstOrDefault(x => ((Camera)x).tag == "MainCamera") ?? (Camera)Engine.FindObjects(typeof(Camera), false).FirstOrDefault();
                if (c != null) return c;
                var g = new GameObject("Main Camera") { tag = "MainCamera" };
                g.transform.localPosition = new Vector3(0, 0, -10);
                return g.AddComponent<Camera>();
            }
        }
        public static Camera current => main;
        public static Camera[] allCameras => Engine.FindObjects(typeof(Camera), false).Cast<Camera>().ToArray();
        public float aspect { get => (float)pixelWidth / pixelHeight; set { } }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        float HalfW => orthographicSize * aspect;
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
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Ray ScreenPointToRay(Vector3 p) { var w = ScreenToWorldPoint(p); return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward); }
        public void Render() { }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get => m_Material ??= new Material((Shader)null) { name = "Default" }; set => m_Material = value; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => new[] { material }; set => material = value.FirstOrDefault(); }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        Material m_Material;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }
    public class MeshRenderer : Renderer { }
    public class LineRenderer : Renderer { public int positionCount { get; set; } public void SetPosition(int i, Vector3 p) { } }
    public class TrailRenderer : Renderer { public void Clear() { } }
    public class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get; set; } }
    public class Mesh : Object { }
    public class Light : Behaviour { public Color color = Color.white; public float intensity = 1f; }

    public struct SortingLayer
    {
        public int id { get; set; }
        public string name { get; set; }
        public static int GetLayerValueFromName(string name) => 0;
        public static int NameToID(string name) => 0;
        public static string IDToName(int id) => "Default";
        public static SortingLayer[] layers => new[] { new SortingLayer { id = 0, name = "Default" } };
    }

    public class Texture : Object
    {
        public int width { get; set; } = 2;
        public int height { get; set; } = 2;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public class Texture2D : Texture
    {
        Color[] pixels = new Color[4];
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[Math.Max(0, width * height)]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture => new Texture2D(4, 4);
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < width && y < height ? pixels[y * width + x] : Color.clear;
        public void SetPixels(Color[] c) { pixels = (Color[])c.Clone(); }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;
        public byte[] EncodeToPNG() => new byte[0];
        public void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
    }
    public class RenderTexture : Texture { public RenderTexture(int w, int h, int d) { width = w; height = h; } }
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
        public Rect textureRect => rect;
        public Vector2 pivot { get; set; } = new Vector2(50, 50);
        public float pixelsPerUnit { get; set; } = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public Vector4 border => Vector4.zero;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => Animator.StringToHash(name);
    }
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); name = source.name; }
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => props.TryGetValue(n, out var v) ? (Color)v : Color.white;
        public void SetFloat(string n, float f) => props[n] = f;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) ? (float)v : 0f;
        public void SetInt(string n, int i) => props[n] = (float)i;
        public int GetInt(string n) => (int)GetFloat(n);
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => props.TryGetValue(n, out var v) ? v as Texture : null;
        public void SetVector(string n, Vector4 v) => props[n] = v;
        public bool HasProperty(string n) => props.ContainsKey(n);
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
    }
    public class Font : Object { }
    public class PhysicsMaterial2D : Object { }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 2;
        public int frequency { get; set; } = 44100;
        public bool LoadAudioData() => true;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
    }
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public int timeSamples { get; set; }
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public bool ignoreListenerPause { get; set; }
        public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; time = 0; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayScheduled(double t) => Play();
        public void Stop() { isPlaying = false; time = 0; }
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 p, float volume = 1f) { }
    }

    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips => new AnimationClip[0]; }
    public class AnimatorOverrideController : RuntimeAnimatorController { public RuntimeAnimatorController runtimeAnimatorController { get; set; } }
    public class Motion : Object { }
    public class AnimationClip : Motion
    {
        public float length => 0f;
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
    }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    public struct AnimatorStateInfo
    {
        internal int hash;
        public int shortNameHash => hash;
        public int nameHash => fullPathHash;
        public int fullPathHash { get; internal set; }
        public float normalizedTime => 1f;
        public float length => 0f;
        public float speed => 1f;
        public bool loop => false;
        public int tagHash => 0;
        public bool IsName(string name) => Animator.StringToHash(name) == hash || Animator.StringToHash(name) == fullPathHash || resting && name.EndsWith("idle", StringComparison.OrdinalIgnoreCase);
        public bool IsTag(string tag) => false;
        internal bool resting;
    }
    public struct AnimatorClipInfo { public AnimationClip clip { get; set; } public float weight { get; set; } }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    // Animations take no time: a trigger or Play(name) holds the state of that name for the rest of the frame and the next;
    // otherwise the animator rests in "End" (and answers IsName true for the resting "...idle" states).
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<int, object> values = new Dictionary<int, object>();
        int stateHash, stateUntil = -1;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized => true;
        public bool hasBoundPlayables => false;
        public int layerCount => 1;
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
        public string CurrentStateName => InState ? (names.TryGetValue(stateHash, out var n) ? n : stateHash.ToString()) : "End";
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            if (InState)
            {
                names.TryGetValue(stateHash, out var n);
                return new AnimatorStateInfo { hash = stateHash, fullPathHash = StringToHash("Base Layer." + n) };
            }
            return new AnimatorStateInfo { hash = StringToHash("End"), fullPathHash = StringToHash("Base Layer.End"), resting = true };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => default;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer) => new AnimatorClipInfo[0];
        public bool IsInTransition(int layer) => false;
        public void SetTrigger(string name) => Enter(StringToHash(name));
        public void SetTrigger(int id) => Enter(id);
        public void ResetTrigger(string name) { }
        public void ResetTrigger(int id) { }
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Enter(StringToHash(stateName));
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => Enter(stateNameHash);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Play(stateName);
        public void CrossFade(string stateName, float duration, int layer = -1, float normalizedTime = 0f) => Play(stateName);
        public void CrossFade(int hash, float duration, int layer = -1, float normalizedTime = 0f) => Play(hash);
        public void CrossFadeInFixedTime(string stateName, float duration, int layer = -1, float t = 0f) => Play(stateName);
        public void Rebind() { stateUntil = -1; values.Clear(); }
        public void Update(float deltaTime) { }
        public void StopPlayback() { }
        public void SetBool(string name, bool v) => values[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => values[id] = v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => values.TryGetValue(id, out var v) && v is bool b && b;
        public void SetInteger(string name, int v) => values[StringToHash(name)] = v;
        public void SetInteger(int id, int v) => values[id] = v;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => values.TryGetValue(id, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float v) => values[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => values[id] = v;
        public void SetFloat(string name, float v, float dampTime, float deltaTime) => SetFloat(name, v);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => values.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetLayerWeight(int layer, float w) { }
        public float GetLayerWeight(int layer) => 1f;
    }

    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        public AnimationClip clip { get; set; }
        public bool isPlaying => false;
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool Play() => true;
        public bool Play(string name) => true;
        public void Stop() { }
        public void Stop(string name) { }
        public bool IsPlaying(string name) => false;
        public void CrossFade(string name, float fade = 0.3f) { }
        public System.Collections.IEnumerator GetEnumerator() { yield break; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;
        public bool isPaused => false;
        public int particleCount => 0;
        public float time { get; set; }
        public bool IsAlive() => false;
        public bool IsAlive(bool withChildren) => false;
        public void Play() => isPlaying = true;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Stop(bool withChildren) => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
        public void Emit(int count) { }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule();
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration => 0f;
            public bool loop { get => false; set { } }
            public float simulationSpeed { get => 1f; set { } }
            public MinMaxGradient startColor { get => default; set { } }
            public MinMaxCurve startSize { get => default; set { } }
            public MinMaxCurve startLifetime { get => default; set { } }
            public MinMaxCurve startSpeed { get => default; set { } }
            public float startDelay { get => 0f; set { } }
            public bool playOnAwake { get => true; set { } }
        }
        public struct EmissionModule { public bool enabled { get => true; set { } } public MinMaxCurve rateOverTime { get => default; set { } } }
        public struct MinMaxCurve { public float constant; public MinMaxCurve(float c) { constant = c; } public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c); }
        public struct MinMaxGradient { public Color color; public MinMaxGradient(Color c) { color = c; } public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c); }
    }
    public class ParticleSystemRenderer : Renderer { }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        static Vector3 ToScreen(Camera cam, Vector3 world) => cam == null ? world : cam.WorldToScreenPoint(world);
        static Vector3 ToWorld(Camera cam, Vector2 screen, float z) => cam == null ? new Vector3(screen.x, screen.y, z) : cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, z - cam.transform.position.z));
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => ToScreen(cam, worldPoint);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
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
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = ToWorld(cam, screenPoint, rect.position.z);
            return true;
        }
    }
}
