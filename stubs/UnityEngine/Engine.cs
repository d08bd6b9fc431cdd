// Stand-in for Unity's UnityEngine player loop (life cycle, coroutines, Invoke, Destroy, Instantiate): plain, renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => !p(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => p(); }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public event Action<AsyncOperation> completed;
        internal void Done() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int readyFrame;
        internal float until;
        internal bool done;
    }

    // The player loop: live behaviours, frame phases, messages found by reflection and cached per type.
    internal static class Engine
    {
        internal sealed class Msgs
        {
            /// <summary>
            /// The loop delivers only these messages; unlike Unity, FixedUpdate, physics callbacks
            /// such as OnCollisionEnter and rendering callbacks are never called.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit, OnApplicationFocus;
        }
        internal sealed class Inv { public MonoBehaviour target; public string method; public float time, rate; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal static readonly List<Behaviour> toStart = new List<Behaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Inv> invokes = new List<Inv>();
        internal static readonly List<(Object obj, float time)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<Type, Msgs> msgCache = new Dictionary<Type, Msgs>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Msgs MsgsOf(Type t)
        {
            if (msgCache.TryGetValue(t, out var m)) return m;
            m = new Msgs();
            foreach (var f in typeof(Msgs).GetFields())
                f.SetValue(m, FindMethod(t, f.Name, f.Name == "OnApplicationPause" || f.Name == "OnApplicationFocus" ? 1 : 0));
            return msgCache[t] = m;
        }
        internal static MethodInfo FindMethod(Type t, string name, int args = -1)
        {
            if (methodCache.TryGetValue((t, name, args), out var c)) return c;
            MethodInfo found = null;
            for (var x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(object) && found == null; x = x.BaseType)
                found = x.GetMethods(All).FirstOrDefault(mi => mi.Name == name && !mi.IsGenericMethodDefinition && (args < 0 ? mi.GetParameters().Length <= 1 : mi.GetParameters().Length == args));
            methodCache[(t, name, args)] = found;
            return found;
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            // Keeps at most four stack lines, without reflection and engine frames, where Unity
            // logs the whole trace.
            var lines = (e.StackTrace ?? "").Split('\n').Select(l => l.TrimEnd()).Where(l => l.Length > 0 && !l.Contains(" System.Reflection.") && !l.Contains(" UnityEngine.Engine.") && !l.Contains(" InvokeStub_")).Take(4);
            Host.Write("Exception: " + e.GetType().Name + ": " + e.Message + string.Concat(lines.Select(l => "\n" + l)));
        }
        internal static object Call(Object target, MethodInfo m, object arg = null, bool hasArg = false)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { hasArg ? arg : Missing(m) }, null); }
            catch (Exception e) { LogException(e); return null; }
        }
        static object Missing(MethodInfo m) { var p = m.GetParameters()[0]; return p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null; }

        // ---- activation ----
        internal static void SetActive(GameObject go, bool value)
        {
            if (go.destroyed || go.m_Active == value) return;
            bool was = go.activeInHierarchy; go.m_Active = value;
            if (was != go.activeInHierarchy) { if (value) Activate(go); else Deactivate(go); }
        }
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is Behaviour b && !b.destroyed) Enable(b);
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_Active && go.activeInHierarchy) Activate(ch.m_GameObject);
        }
        static void Enable(Behaviour b)
        {
            var m = MsgsOf(b.GetType());
            if (!b.awoken) { b.awoken = true; Call(b, m.Awake); }
            if (b.m_Enabled && !b.onEnabled && !b.destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.onEnabled = true; Call(b, m.OnEnable);
                if (!b.started) toStart.Add(b);
            }
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c is Behaviour b) Disable(b);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) if (ch.m_GameObject.m_Active) Deactivate(ch.m_GameObject);
        }
        static void Disable(Behaviour b, bool stop = true)
        {
            if (b is MonoBehaviour mb && stop) mb.StopAllCoroutines();
            if (!b.onEnabled) return;
            b.onEnabled = false; Call(b, MsgsOf(b.GetType()).OnDisable);
        }
        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value) return;
            b.m_Enabled = value;
            if (b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
            if (value) Enable(b); else Disable(b, false);
        }
        internal static void SetParent(Transform t, Transform p, bool worldStays)
        {
            if (t.m_Parent == p) return;
            var go = t.m_GameObject; bool was = go.activeInHierarchy;
            Vector3 pos = t.position, scale = t.lossyScale; Quaternion rot = t.rotation;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else roots.Remove(go);
            t.m_Parent = p;
            if (p != null) { p.m_Children.Add(t); go.dontDestroy = false; go.isAsset = false; }
            else if (!go.isAsset) roots.Add(go);
            if (worldStays)
            {
                t.position = pos; t.rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                t.localScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
            bool now = go.activeInHierarchy;
            if (was != now) { if (now) Activate(go); else Deactivate(go); }
        }

        // ---- components ----
        internal static Component AddComponent(GameObject go, Type type, bool full, bool awake, bool fill = true)
        {
            if (go.destroyed) return null;
            if (type == typeof(RectTransform) || IsUI(type)) UpgradeRect(go);
            if (typeof(Transform).IsAssignableFrom(type)) return go.m_Transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in rc.types) if (rt != null && go.Get(rt) == null && !rt.IsAbstract) AddComponent(go, rt, full, awake);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go; go.components.Add(c);
            if (c is MonoBehaviour mb) live.Add(mb);
            if (fill) Placeholders.Fill(c, go, full);
            if (awake && go.activeInHierarchy && c is Behaviour b) Enable(b);
            return c;
        }

        static bool IsUI(Type t) { for (; t != null; t = t.BaseType) if (t.FullName == "UnityEngine.EventSystems.UIBehaviour") return true; return false; }
        // UI components live on a RectTransform: a plain Transform is swapped for one, keeping its place and values.
        static void UpgradeRect(GameObject go)
        {
            var old = go.m_Transform;
            if (old is RectTransform) return;
            var rt = new RectTransform { m_GameObject = go, m_Parent = old.m_Parent, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rt.m_Children.AddRange(old.m_Children);
            foreach (var c in rt.m_Children) c.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            go.components[go.components.IndexOf(old)] = rt; go.m_Transform = rt; old.destroyed = true;
        }

        // ---- frame ----
        internal static void Frame()
        {
            RunStarts();
            var snap = live.ToArray();
            foreach (var b in snap) if (b.started && b.onEnabled && !b.destroyed) { var m = MsgsOf(b.GetType()).Update; if (m != null) Call(b, m); }
            RunInvokes();
            RunRoutines(false);
            snap = live.ToArray();
            foreach (var b in snap) if (b.started && b.onEnabled && !b.destroyed) { var m = MsgsOf(b.GetType()).LateUpdate; if (m != null) Call(b, m); }
            // OnGUI runs once per frame with no GUI event behind it; Unity calls it for each GUI
            // event, usually several times a frame.
            foreach (var b in snap) if (b.onEnabled && !b.destroyed) { var m = MsgsOf(b.GetType()).OnGUI; if (m != null) Call(b, m); }
            RunRoutines(true);
            RunDestroys();
        }
        static void RunStarts()
        {
            while (toStart.Count > 0)
            {
                var list = toStart.ToArray(); toStart.Clear();
                foreach (var b in list)
                {
                    if (b.started || b.destroyed || !b.onEnabled) continue;
                    b.started = true;
                    var r = Call(b, MsgsOf(b.GetType()).Start);
                    if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
                }
            }
        }
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.target.destroyed) { invokes.Remove(i); continue; }
                if (Time.time < i.time || !invokes.Contains(i)) continue;
                if (i.rate < 0) invokes.Remove(i); else i.time += Math.Max(i.rate, 1e-4f);
                Call(i.target, FindMethod(i.target.GetType(), i.method, 0));
            }
        }
        internal static void AddInvoke(MonoBehaviour b, string method, float time, float rate)
        {
            if (FindMethod(b.GetType(), method, 0) == null) { Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + method + " couldn't be called."); return; }
            invokes.Add(new Inv { target = b, method = method, time = Time.time + time, rate = rate });
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            if (e == null) return null;
            var c = new Coroutine { owner = owner, root = e };
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true; return c;
            }
            c.stack.Push(e); owner.coroutines.Add(c); routines.Add(c);
            Step(c);
            return c;
        }
        internal static void Stop(Coroutine c)
        {
            if (c.done) return;
            c.done = true; c.owner?.coroutines.Remove(c); routines.Remove(c);
        }
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); Stop(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); if (c.stack.Count == 0) { Stop(c); return; } continue; }
                var y = top.Current;
                if (y is IEnumerator ie) { c.stack.Push(ie); continue; }
                if (y is Coroutine inner && inner.done) continue;
                if (y is AsyncOperation op && op.isDone) continue;
                c.wait = y; c.readyFrame = Time.frameCount + 1;
                if (y is WaitForSeconds ws) c.until = Time.time + ws.seconds;
                return;
            }
        }
        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= c.until;
                case Coroutine inner: return inner.done;
                case AsyncOperation op: return op.isDone;
                default: return !endOfFrame && Time.frameCount >= c.readyFrame;
            }
        }
        static void RunRoutines(bool endOfFrame)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { Stop(c); continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }

        // ---- messages ----
        internal static void SendMessage(GameObject go, string method, object value, bool down)
        {
            if (go == null || go.destroyed) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) { var m = FindMethod(mb.GetType(), method); if (m != null) Call(mb, m, value, value != null); }
            if (down) foreach (var ch in go.m_Transform.m_Children.ToArray()) SendMessage(ch.m_GameObject, method, value, true);
        }
        internal static void Broadcast(string msg, object arg)
        {
            foreach (var b in live.ToArray())
            {
                if (b.destroyed) continue;
                var m = msg == "OnApplicationQuit" ? MsgsOf(b.GetType()).OnApplicationQuit : msg == "OnApplicationPause" ? MsgsOf(b.GetType()).OnApplicationPause : MsgsOf(b.GetType()).OnApplicationFocus;
                if (m != null && (b.onEnabled || msg == "OnApplicationQuit")) Call(b, m, arg, arg != null);
            }
        }

        // ---- destroy ----
        internal static void Destroy(Object o, float t)
        {
            if (Object.Dead(o)) return;
            if (o is GameObject g) g.pendingDestroy = true;
            toDestroy.Add((o, Time.time + t));
        }
        internal static void RunDestroys()
        {
            for (int guard = 0; guard < 8 && toDestroy.Count > 0; guard++)
            {
                var due = toDestroy.Where(d => d.time <= Time.time).ToList();
                if (due.Count == 0) break;
                toDestroy.RemoveAll(d => d.time <= Time.time);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }
        internal static void DestroyNow(Object o)
        {
            if (Object.Dead(o)) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                var t = go.m_Transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else roots.Remove(go);
            }
            else if (o is Transform tr) DestroyNow(tr.m_GameObject);
            else if (o is Component c)
            {
                if (c is Behaviour b) { Disable(b); if (b.awoken) Call(b, MsgsOf(b.GetType()).OnDestroy); }
                Kill(c); c.m_GameObject?.components.Remove(c);
            }
            else o.destroyed = true;
        }
        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b) { if (b is MonoBehaviour mb) mb.StopAllCoroutines(); if (b.awoken) Call(b, MsgsOf(b.GetType()).OnDestroy); }
                Kill(c);
            }
            go.destroyed = true;
            foreach (var ch in go.m_Transform.m_Children.ToArray()) DestroyTree(ch.m_GameObject);
        }
        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); live.Remove(mb); invokes.RemoveAll(i => i.target == mb); }
        }
        internal static void DontDestroy(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null || go.destroyed) return;
            if (go.m_Transform.m_Parent != null) go.m_Transform.SetParent(null, true);
            go.dontDestroy = true;
        }

        // ---- finding ----
        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (var r in roots.ToArray()) foreach (var g in Tree(r)) yield return g;
        }
        static IEnumerable<GameObject> Tree(GameObject g)
        {
            if (g.destroyed) yield break;
            yield return g;
            foreach (var c in g.m_Transform.m_Children.ToArray()) foreach (var x in Tree(c.m_GameObject)) yield return x;
        }
        internal static IEnumerable<Object> FindObjects(Type type, bool inactive)
        {
            foreach (var g in AllObjects())
            {
                if (!inactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }
        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains('/'))
            {
                var path = name.TrimStart('/'); int i = path.IndexOf('/');
                foreach (var r in roots.ToArray())
                {
                    if (r.destroyed || !r.m_Active || r.name != (i < 0 ? path : path.Substring(0, i))) continue;
                    if (i < 0) return r;
                    var t = r.m_Transform; bool ok = true;
                    foreach (var part in path.Substring(i + 1).Split('/'))
                    {
                        t = t.m_Children.FirstOrDefault(x => x.name == part && x.m_GameObject.m_Active);
                        if (t == null) { ok = false; break; }
                    }
                    if (ok) return t.m_GameObject;
                }
                return null;
            }
            return AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        internal static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.m_Transform; t != null; t = t.m_Parent) parts.Insert(0, t.name);
            return string.Join("/", parts);
        }
        internal static GameObject MakeChild(GameObject owner, string name, bool active)
        {
            var g = new GameObject(name, true, false) { isAsset = false, fill = true, blank = true, m_Active = false };
            g.m_Transform.m_Parent = owner.m_Transform; owner.m_Transform.m_Children.Add(g.m_Transform);
            g.m_Transform.localScale = Vector3.one;
            if (active) SetActive(g, true);
            return g;
        }

        // ---- instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(src, map);
            foreach (var kv in map.ToArray()) if (kv.Key is Component oc && !(oc is Transform)) CopyFields(oc, (Component)kv.Value, map);
            root.name = src.name + "(Clone)";
            root.m_Active = src.blank ? !src.codeDeactivated : src.m_Active;
            var t = root.m_Transform;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); } else roots.Add(root);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (worldSpace || parent == null) { t.position = src.m_Transform.position; t.rotation = src.m_Transform.rotation; }
            if (root.activeInHierarchy) Activate(root);
            return original is GameObject ? root : (Object)map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, src.m_Transform is RectTransform, false)
            { isAsset = false, tag = src.tag, layer = src.layer, fill = src.fill, blank = src.blank, codeDeactivated = src.codeDeactivated, m_Active = src.m_Active };
            map[src] = g;
            var st = src.m_Transform; var gt = g.m_Transform;
            map[st] = gt;
            CopyFields(st, gt, null);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = g; g.components.Add(nc); map[c] = nc;
                if (nc is Behaviour nb) nb.m_Enabled = ((Behaviour)c).m_Enabled;
                if (nc is MonoBehaviour mb) live.Add(mb);
            }
            foreach (var ch in st.m_Children)
            {
                if (ch.m_GameObject.destroyed) continue;
                var cg = CloneTree(ch.m_GameObject, map);
                cg.m_Transform.m_Parent = gt; gt.m_Children.Add(cg.m_Transform);
            }
            return g;
        }
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Placeholders.CopyFields(from.GetType()))
            {
                var v = CopyValue(f.GetValue(from), f.FieldType, map, 0);
                if (v != Skip) f.SetValue(to, v);
            }
        }
        static readonly object Skip = new object();
        static object CopyValue(object v, Type ft, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || ft.IsPrimitive || ft.IsEnum) return v;
            if (v is Object o) return map != null && map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate || depth > 8) return Skip;
            if (v.GetType().IsValueType) return v;
            if (v is Array ma && ma.Rank > 1) return Skip;
            if (v is Array a)
            {
                var et = a.GetType().GetElementType(); var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), et, map, depth + 1); if (e != Skip) na.SetValue(e, i); }
                return na;
            }
            var vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = vt.GetGenericArguments()[0]; if (typeof(Delegate).IsAssignableFrom(et)) return Skip;
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var e in (IList)v) { var x = CopyValue(e, et, map, depth + 1); if (x != Skip) nl.Add(x); }
                return nl;
            }
            if ((vt.Attributes & TypeAttributes.Serializable) != 0 && !vt.IsAbstract && vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null && vt.Namespace?.StartsWith("System") != true)
            {
                var n = Activator.CreateInstance(vt, true);
                foreach (var f in Placeholders.CopyFields(vt)) { var x = CopyValue(f.GetValue(v), f.FieldType, map, depth + 1); if (x != Skip) f.SetValue(n, x); }
                return n;
            }
            return Skip;
        }

        // ---- scenes ----
        internal static void DestroyScene()
        {
            foreach (var r in roots.ToArray()) if (!r.dontDestroy) DestroyNow(r);
            toDestroy.RemoveAll(d => Object.Dead(d.obj));
        }
    }
}
