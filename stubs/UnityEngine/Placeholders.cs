// Stand-in for the scene and prefab data that Unity would deserialize: blank placeholders for the fields a scene sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fillCache = new Dictionary<Type, FieldInfo[]>(), copyCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, ScriptableObject> assets = new Dictionary<Type, ScriptableObject>();
        const BindingFlags Decl = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool Core(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);
        internal static bool Serialized(FieldInfo f) => !f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        static IEnumerable<FieldInfo> Fields(Type t) { for (var x = t; x != null && !Core(x); x = x.BaseType) foreach (var f in x.GetFields(Decl)) yield return f; }
        // Fields the scene would set: serialized fields declared in the game's own types.
        internal static FieldInfo[] FillFields(Type t)
        {
            if (!fillCache.TryGetValue(t, out var r)) fillCache[t] = r = Fields(t).Where(f => f.DeclaringType.Assembly != stubs && Serialized(f)).ToArray();
            return r;
        }
        // Fields an Instantiate copies: the game's serialized fields and the stand-ins' own state.
        internal static FieldInfo[] CopyFields(Type t)
        {
            if (!copyCache.TryGetValue(t, out var r))
                copyCache[t] = r = Fields(t).Where(f => f.DeclaringType.Assembly == stubs ? !f.IsInitOnly && !f.IsLiteral && f.DeclaringType != typeof(Transform) || f.Name.StartsWith("local") || IsRectField(f) : Serialized(f)).ToArray();
            return r;
        }
        static bool IsRectField(FieldInfo f) => f.DeclaringType == typeof(RectTransform);
        static bool GameScript(Type t) => typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != stubs;
        static bool PlainSerializable(Type t) => t.IsClass && ((t.Attributes & TypeAttributes.Serializable) != 0 || IsEvent(t)) && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t.Namespace?.StartsWith("System") != true && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        static bool IsEvent(Type t) { for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.Events") return true; return false; }
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static void LightFill(object target) => Fill(target, null, false);
        internal static void Fill(object target, GameObject owner, bool full, int depth = 0)
        {
            if (depth > 6) return;
            var type = target.GetType();
            foreach (var f in FillFields(type))
            {
                var v = f.GetValue(target); var ft = f.FieldType;
                string key = type.Name + "." + f.Name, key2 = f.DeclaringType.Name + "." + f.Name;
                if (full && target is Component tc && (Host.FieldValues.TryGetValue(key, out var fv) || Host.FieldValues.TryGetValue(key2, out fv))
                    && (v == null || ft.IsValueType && v.Equals(Activator.CreateInstance(ft)))) { f.SetValue(target, fv(tc)); continue; } // the value the scene gave this field
                if (v == null || v is Object o && Object.Dead(o) && full)
                {
                    var n = Make(ft, f.Name, key, key2, owner, full, depth);
                    if (n != null) f.SetValue(target, n);
                }
                else if (full && v is Array a && a.Rank == 1 && !ft.GetElementType().IsValueType)
                {
                    for (int i = 0; i < a.Length; i++) if (a.GetValue(i) == null) a.SetValue(Make(ft.GetElementType(), f.Name + i, key, key2, owner, true, depth, true), i);
                }
                else if (PlainSerializable(v.GetType())) Fill(v, owner, full, depth + 1);
            }
        }
        static bool Has(HashSet<string> s, string a, string b) => s.Contains(a) || s.Contains(b);
        static object Make(Type ft, string name, string key, string key2, GameObject owner, bool full, int depth, bool entry = false)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray)
            {
                var et = ft.GetElementType();
                if (ft.GetArrayRank() != 1) return null;
                if (!full) return Array.CreateInstance(et, 0);
                int len = Host.ArrayLengths.TryGetValue(key, out var l) || Host.ArrayLengths.TryGetValue(key2, out l) ? l : Host.DefaultArrayLength;
                var a = Array.CreateInstance(et, len);
                if (!et.IsValueType) for (int i = 0; i < len; i++) a.SetValue(Make(et, name + i, key, key2, owner, true, depth, true), i);
                return a;
            }
            if (IsList(ft))
            {   // a list the host gives a length for (Host.ArrayLengths) holds that many blank entries, as the scene's list did
                var list = (IList)Activator.CreateInstance(ft);
                if (full && (Host.ArrayLengths.TryGetValue(key, out var n) || Host.ArrayLengths.TryGetValue(key2, out n)))
                    for (int i = 0; i < n; i++) list.Add(Make(ft.GetGenericArguments()[0], name + i, key, key2, owner, true, depth, true));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(ft)) return full && owner != null ? MakeObject(ft, name, key, key2, owner, entry) : null;
            if (PlainSerializable(ft)) { var n = Activator.CreateInstance(ft, true); Fill(n, owner, full, depth + 1); return n; }
            return null;
        }
        static bool ActiveFor(string key, string key2, bool dflt) => Has(Host.StartsActive, key, key2) ? true : Has(Host.StartsInactive, key, key2) ? false : dflt;
        static Object MakeObject(Type ft, string name, string key, string key2, GameObject owner, bool entry)
        {
            if (!entry && (Host.Names.TryGetValue(key, out var named) || Host.Names.TryGetValue(key2, out named))) name = named;
            if (ft == typeof(GameObject))
            {
                var g = Engine.MakeChild(owner, name, false);
                Scripts(g, key, key2);
                if (ActiveFor(key, key2, false)) Engine.SetActive(g, true);
                return g;
            }
            if (GameScript(ft))
            {
                var found = entry ? null : Engine.FindObjects(ft, true).Where(c => !((Component)c).gameObject.dontDestroy).FirstOrDefault() ?? Engine.FindObjects(ft, true).FirstOrDefault();
                if (found != null || ft.IsAbstract) return found;
                return Child(ft, name, owner, ActiveFor(key, key2, !ft.Name.Contains("Popup")), key, key2);
            }
            if (typeof(Component).IsAssignableFrom(ft))
                return ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) ? null : Child(ft, name, owner, ActiveFor(key, key2, true), key, key2);
            if (typeof(ScriptableObject).IsAssignableFrom(ft)) return ft.IsAbstract ? null : Asset(ft, name);
            if (ft.IsAbstract) return null;
            var o = (Object)Activator.CreateInstance(ft, true); o.name = name; return o;
        }
        static Component Child(Type ft, string name, GameObject owner, bool active, string key, string key2)
        {
            var g = Engine.MakeChild(owner, name, false);
            var c = typeof(Transform).IsAssignableFrom(ft) ? g.m_Transform : Engine.AddComponent(g, ft, true, false);
            Scripts(g, key, key2);
            if (active) Engine.SetActive(g, true);
            return c;
        }
        // The game scripts that the absent prefab behind this placeholder carried (Host.PrefabScripts; "Type.fieldN" for an array's N-th entry).
        internal static void Scripts(GameObject g, string key, string key2)
        {
            if (Host.PrefabScripts.TryGetValue(key.Substring(0, key.LastIndexOf('.') + 1) + g.name, out var ts) || Host.PrefabScripts.TryGetValue(key, out ts) || Host.PrefabScripts.TryGetValue(key2, out ts))
                for (int i = 0; i < ts.Length; i++) if (g.GetComponents(ts[i]).Length < ts.Take(i + 1).Count(x => x == ts[i])) Engine.AddComponent(g, ts[i], true, false); // a script listed n times: n components
        }
        internal static ScriptableObject Asset(Type ft, string name)
        {
            if (assets.TryGetValue(ft, out var so) && !Object.Dead(so)) return so;
            so = ScriptableObject.CreateInstance(ft); so.name = name;
            var text = Resources.ReadText(ft.Name, ".json");
            if (text != null) JsonUtility.FromJsonOverwrite(text, so);
            Fill(so, null, false);
            return assets[ft] = so;
        }
    }
}
