// The host's part: loads the scenes, runs frames and passes the user's taps, swipes and keys to the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    const float Dt = 1f / 30f;
    const float AfterCommand = 0.5f;
    static readonly Assembly GameAssembly = typeof(Data_Manager).Assembly;

    static int Main(string[] args)
    {
        int i = Array.IndexOf(args, "--save");
        string save = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
        if (!string.IsNullOrEmpty(save))
        {
            Host.PersistentDataPath = Path.GetFullPath(save);
            Host.StreamingAssetsPath = Path.Combine(Host.PersistentDataPath, "StreamingAssets");
        }
        RegisterScenes();
        Host.LoadScene("front");
        var before = Snapshot();
        Run(0.1f);
        before = Report(before);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            try { Command(line); }
            catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
            before = Report(before);
        }
        Host.Quit();
        return 0;
    }

    /// <summary>The scenes the repository lacks: the game scripts on their always-active root objects.</summary>
    static void RegisterScenes()
    {
        Host.RegisterScene("front", typeof(FrontScene));
        Host.RegisterScene("New_UI", typeof(Data_Manager), typeof(MainSceneScript), typeof(Button_Manager),
            typeof(Game_Manager), typeof(BlockCreate_Manager), typeof(Touch_Manager), typeof(Sound_Manager),
            typeof(BGPanel_Manager), typeof(Particle_Manager), typeof(Sprite_Manager), typeof(Mission_Manager),
            typeof(Native_Manager), typeof(Achievement_Manager));
        Host.RegisterScene("MapEditor", typeof(MapEditor), typeof(AIManager), typeof(MapEditor_ToolPanel), typeof(EventSystem));
        // What the absent scene and prefabs held, where the code needs it.
        Host.PrefabScripts["m_Panel_Pooler"] = new[] { typeof(Panel_Script) };
        Host.ArrayLengths["Data_Manager.SFX"] = 48;
    }

    static void Run(float seconds) => Host.Run(seconds, Dt);

    static void Command(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "wait": Run(float.Parse(w[1], CultureInfo.InvariantCulture)); return;
            case "swipe": Swipe(w[1]); return;
            case "key": Key(w[1]); return;
            case "click": Click(rest); break;
            case "call": Call(w[1], w.Skip(2).ToArray()); break;
            case "type": Type(w[1], rest.Substring(w[1].Length).Trim()); break;
            case "screen": Screen(); return;
            default: Console.WriteLine("! unknown command " + w[0]); return;
        }
        Run(AfterCommand);
    }

    /// <summary>A drag across the board: pressed at its centre, moved 60 pixels, released.</summary>
    static void Swipe(string dir)
    {
        Vector3 d = dir switch { "left" => Vector3.left, "right" => Vector3.right, "up" => Vector3.up, "down" => Vector3.down, _ => throw new ArgumentException("left|right|up|down") };
        Vector3 start = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
        var board = Data_Manager.Instance != null ? Data_Manager.Instance.m_BGPanel_Manager : null;
        if (board != null && board.m_BoardCenter != null)
        {
            Camera cam = MainSceneScript.Instance != null ? MainSceneScript.Instance.camUI : null;
            start = cam != null ? cam.WorldToScreenPoint(board.m_BoardCenter.position) : board.m_BoardCenter.position;
        }
        Host.MousePosition = start; Host.MouseHeld = true; Host.Frame(Dt);
        for (int i = 1; i <= 3; i++) { Host.MousePosition = start + d * (20 * i); Host.Frame(Dt); }
        Host.MouseHeld = false; Host.Frame(Dt);
        Run(AfterCommand);
    }

    static void Key(string combo)
    {
        var keys = combo.Split('+').Select(k => k.ToLowerInvariant() switch
        {
            "ctrl" => KeyCode.LeftControl, "shift" => KeyCode.LeftShift, "alt" => KeyCode.LeftAlt,
            _ => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)
        }).ToList();
        foreach (var k in keys) Host.KeysHeld.Add(k);
        Host.Frame(Dt);
        foreach (var k in keys) Host.KeysHeld.Remove(k);
        Run(AfterCommand);
    }

    static GameObject Find(string name, bool activeOnly = true) =>
        Host.AllObjects().LastOrDefault(g => g != null && (!activeOnly || g.activeInHierarchy) && (g.name == name || Host.PathOf(g).EndsWith("/" + name)));

    /// <summary>Presses the button, toggle or pointer handler on the active object NAME; else an IMGUI button of that caption.</summary>
    static void Click(string name)
    {
        GameObject go = Find(name);
        if (go == null)
        {
            GUIHost.Click(name);
            Console.WriteLine("(gui button " + name + ")");
            return;
        }
        var data = new PointerEventData(EventSystem.current);
        bool done = ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        done |= ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        done |= ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
        if (!done) Console.WriteLine("! " + name + " has nothing to press");
    }

    /// <summary>What a scene button wired to Type.Method does.</summary>
    static void Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        Type type = GameAssembly.GetType(target.Substring(0, dot)) ?? throw new ArgumentException("no type " + target.Substring(0, dot));
        string method = target.Substring(dot + 1);
        MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length)
            ?? throw new ArgumentException("no method " + target + " taking " + args.Length + " arguments");
        object self = null;
        if (!m.IsStatic)
        {
            var all = Host.AllObjects().SelectMany(g => g.GetComponents(type)).ToList();
            self = all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault()
                ?? throw new ArgumentException("no " + type.Name + " in the scene");
        }
        var ps = m.GetParameters();
        object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        object r = m.Invoke(self, values);
        if (r is System.Collections.IEnumerator e && self is MonoBehaviour mb) mb.StartCoroutine(e);
    }

    static object Convert(string a, Type t)
    {
        if (t == typeof(string)) return a;
        if (t == typeof(bool)) return a == "1" || a.Equals("true", StringComparison.OrdinalIgnoreCase);
        if (t.IsEnum) return int.TryParse(a, out int n) ? Enum.ToObject(t, n) : Enum.Parse(t, a, true);
        if (t.IsPrimitive) return System.Convert.ChangeType(double.Parse(a, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
        GameObject go = Find(a, false) ?? throw new ArgumentException("no object " + a);
        return t == typeof(GameObject) ? go : (object)go.GetComponents(t).FirstOrDefault();
    }

    static void Type(string name, string text)
    {
        GameObject go = Find(name) ?? throw new ArgumentException("no active object " + name);
        if (go.TryGetComponent(out InputField input)) { input.text = text; input.onEndEdit.Invoke(text); return; }
        throw new ArgumentException(name + " is no input field");
    }

    static string TextOf(GameObject g)
    {
        if (g.TryGetComponent(out Text t) && t.enabled) return t.text;
        return g.TryGetComponent(out TMP_Text tmp) && tmp.enabled ? tmp.text : null;
    }

    static void Screen()
    {
        foreach (var g in Host.AllObjects().Where(g => g.activeInHierarchy))
        {
            string text = TextOf(g);
            if (!string.IsNullOrEmpty(text))
            {
                Vector3 p = g.transform.position;
                Console.WriteLine($"  {Host.PathOf(g)} ({p.x:0.##},{p.y:0.##}): {text}");
            }
            if (g.GetComponents<MonoBehaviour>().Any(c => c != null && c.GetType().Name.Contains("Popup")))
                Console.WriteLine("  popup " + Host.PathOf(g));
        }
    }

    class State { public string Scene; public Dictionary<GameObject, bool> Active = new(); public Dictionary<GameObject, string> Texts = new(); }

    static State Snapshot()
    {
        var s = new State { Scene = Host.CurrentScene };
        foreach (var g in Host.AllObjects().Where(g => g.hideFlags == HideFlags.None))
        {
            s.Active[g] = g.activeInHierarchy;
            if (g.activeInHierarchy) { string t = TextOf(g); if (t != null) s.Texts[g] = t; }
        }
        return s;
    }

    /// <summary>Prints what changed on screen since the last snapshot: scene, objects shown or hidden, texts.</summary>
    static State Report(State old)
    {
        var now = Snapshot();
        if (now.Scene != old.Scene) { Console.WriteLine("~ scene " + now.Scene); return now; }
        foreach (var kv in now.Active)
        {
            old.Active.TryGetValue(kv.Key, out bool was);
            if (kv.Value == was) continue;
            var parent = kv.Key.transform.parent;
            bool parentSame = parent != null && now.Active.TryGetValue(parent.gameObject, out bool pa) && pa == kv.Value
                && (!old.Active.TryGetValue(parent.gameObject, out bool pw) || pw != pa);
            if (!parentSame) Console.WriteLine((kv.Value ? "+ shown " : "- hidden ") + Host.PathOf(kv.Key));
        }
        foreach (var kv in now.Texts)
            if (!old.Texts.TryGetValue(kv.Key, out string t) || t != kv.Value)
                Console.WriteLine($"~ {Host.PathOf(kv.Key)}: {kv.Value}");
        return now;
    }
}
