// Stand-in for Unity's UnityEngine object model (Object, GameObject, Component, Transform, MonoBehaviour): plain, renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string m_Name = "";
        public HideFlags hideFlags;
        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string v) => m_Name = v ?? "";
        public override string ToString() => name + " (" + GetType().FullName + ")";
        internal static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) { bool an = Dead(a), bn = Dead(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
        public override int GetHashCode() => id;

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => Engine.DontDestroy(target);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, true, position, rotation);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type, false).FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true, dontDestroy, isAsset, fill, blank, codeDeactivated, pendingDestroy;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        internal GameObject(string name, bool rect, bool register)
        {
            this.name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this; components.Add(m_Transform);
            if (register) Engine.roots.Add(this); else isAsset = true;
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy { get { for (var t = m_Transform; t != null; t = t.m_Parent) { var g = t.m_GameObject; if (!g.m_Active || g.isAsset) return false; } return true; } }
        public void SetActive(bool value) { codeDeactivated = !value; Engine.SetActive(this, value); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type, fill, true);
        internal Component Get(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        internal Component Blank(Type type) => blank && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type) && !typeof(Transform).IsAssignableFrom(type) ? AddComponent(type) : null;
        /// <summary>
        /// When a placeholder (blank) object lacks the component, this creates one and returns it;
        /// Unity's GetComponent never adds a component and gives null when none is found.
        /// </summary>
        public Component GetComponent(Type type) => Get(type) ?? Blank(type);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public bool TryGetComponent<T>(out T c) { c = (T)(object)Get(typeof(T)); return c != null; }
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        internal IEnumerable<Component> Down(Type type, bool inactive, bool top = true)
        {
            if (top && !inactive) for (var t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_Active) yield break;
            foreach (var c in components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            foreach (var ch in m_Transform.m_Children.ToArray()) if (inactive || ch.m_GameObject.m_Active) foreach (var c in ch.m_GameObject.Down(type, inactive, false)) yield return c;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Down(typeof(T), includeInactive).Cast<T>().ToArray();
        /// <summary>
        /// The includeInactive argument is ignored, so components on inactive parents are always
        /// included; Unity leaves out inactive GameObjects unless includeInactive is true.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { var l = new List<T>(); for (var t = m_Transform; t != null; t = t.m_Parent) l.AddRange(t.m_GameObject.GetComponents<T>()); return l.ToArray(); }

        /// <summary>
        /// The options argument is ignored in both overloads; Unity logs an error under
        /// RequireReceiver when no component has the method.
        /// </summary>
        public void SendMessage(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => Engine.SendMessage(this, method, value, false);
        public void SendMessage(string method, SendMessageOptions o) => Engine.SendMessage(this, method, null, false);

        public static GameObject Find(string name) => Engine.FindGameObject(name);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that no GameObject carries gives null here, unlike Unity, which throws for a tag
        /// that is not defined in its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string v) { if (m_GameObject != null) m_GameObject.name = v; else base.SetName(v); }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string method, SendMessageOptions o) => m_GameObject.SendMessage(method, o);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true, awoken, onEnabled, started;
        public bool enabled { get => m_Enabled; set => Engine.SetEnabled(this, value); }
        public bool isActiveAndEnabled => m_Enabled && onEnabled && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var c = StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
            if (c != null) c.method = methodName;
            return c;
        }
        public void StopCoroutine(string methodName) { foreach (var c in coroutines.ToArray()) if (c.method == methodName) Engine.Stop(c); }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) Engine.Stop(c); }
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) { var so = (ScriptableObject)Activator.CreateInstance(type, true); Placeholders.LightFill(so); return so; }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition, localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) => Engine.SetParent(this, p, worldPositionStays);
        // A placeholder's own children are unknown: GetChild(i) answers its blank "child{i}" (made on first use) and childCount
        // counts those, apart from the named parts made for its fields.
        public int childCount => m_GameObject.blank ? m_Children.Count(x => x.name.StartsWith("child") && int.TryParse(x.name.Substring(5), out _)) : m_Children.Count;
        public Transform GetChild(int index)
        {
            if (m_GameObject.blank) return m_Children.FirstOrDefault(x => x.name == "child" + index) ?? Engine.MakeChild(m_GameObject, "child" + index, true).m_Transform;
            return m_Children[index];
        }
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                var c = t.m_Children.FirstOrDefault(x => x.name == part);
                // On a placeholder, a missing path part is made as a blank child so the lookup
                // succeeds; Unity's Find gives null for any part that does not exist.
                if (c == null && t.m_GameObject.blank) c = Engine.MakeChild(t.m_GameObject, part, true).transform;
                if (c == null) return null;
                t = c;
            }
            return t;
        }
        public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();
        public void SetSiblingIndex(int i)
        {
            if (m_Parent == null) return;
            var l = m_Parent.m_Children; l.Remove(this); l.Insert(Math.Max(0, Math.Min(i, l.Count)), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Vector3 position { get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        public Quaternion rotation { get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation; set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);
        public Vector3 TransformPoint(Vector3 p) { var v = localPosition + localRotation * Vector3.Scale(localScale, p); return m_Parent == null ? v : m_Parent.TransformPoint(v); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(D(v.x, localScale.x), D(v.y, localScale.y), D(v.z, localScale.z));
        }
        static float D(float a, float b) => b == 0 ? 0 : a / b;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        /// <summary>
        /// The size is always sizeDelta, placed by the pivot; Unity adds the parent's size times
        /// the gap between anchorMin and anchorMax, so stretched anchors give a different rect
        /// there. For example, a sizeDelta of (100, 100) with a pivot of (0.5, 0.5) gives x = -50,
        /// y = -50, 100 wide and 100 high.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
        public Vector2 offsetMin { get => anchoredPosition - Vector2.Scale(sizeDelta, pivot); set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); } }
        public Vector2 offsetMax { get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); } }
    }
}
