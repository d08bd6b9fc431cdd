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
        // "--save DIR" moves both the persistent data path and the streaming assets folder under
        // DIR, made absolute from the current directory. A "--save" given as the last argument is
        // passed over by the bounds check.
        int i = Array.IndexOf(args, "--save");
        if (i >= 0 && i + 1 < args.Length)
        {
            Host.PersistentDataPath = Path.GetFullPath(args[i + 1]);
            Host.StreamingAssetsPath = Path.Combine(Host.PersistentDataPath, "StreamingAssets");
        }
        int seed = Array.IndexOf(args, "--seed");
        // Seeding Unity's random generator means a run with the same seed and the same commands
        // repeats itself.
        if (seed >= 0) UnityEngine.Random.InitState(int.Parse(args[seed + 1]));   // the same tiles every run
        // Scenes and their placeholder wiring are registered before the first LoadScene so the
        // front scene is built with them.
        RegisterScenes();
        Host.LoadScene("front");
        // Taking the snapshot before any frame runs makes the first Report list everything the
        // front scene shows after its startup frames.
        var before = Snapshot();
        Run(0.1f);
        before = Report(before);
        string line;
        // Each input line is one command. Blank lines and lines starting with # are skipped, and
        // every other line is echoed with "> " so the output reads as a transcript of input and
        // effects.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            // A failing command is printed with "! " and the loop goes on. The inner exception is
            // preferred because a method run through reflection in Call has its error wrapped in a
            // TargetInvocationException.
            try { Command(line); }
            catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
            // Reported even after an error, since a command may change the screen before it
            // throws.
            before = Report(before);
        }
        Loom.WaitForWorkers();   // background saves finish before the app is left
        Host.Quit();
        return 0;
    }

    /// <summary>The scenes the repository lacks: the game scripts on their always-active root objects.</summary>
    static void RegisterScenes()
    {
        Host.RegisterScene("front", typeof(FrontScene));
        // The game scene's managers, each on its own root object; the entries below fill in what
        // these scripts reference.
        Host.RegisterScene("New_UI", typeof(Data_Manager), typeof(MainSceneScript), typeof(Button_Manager),
            typeof(Game_Manager), typeof(BlockCreate_Manager), typeof(Touch_Manager), typeof(Sound_Manager),
            typeof(BGPanel_Manager), typeof(Particle_Manager), typeof(Sprite_Manager), typeof(Mission_Manager),
            typeof(Native_Manager), typeof(Achievement_Manager));
        // The editor scene carries its own EventSystem, which Click takes through
        // EventSystem.current for its pointer events.
        Host.RegisterScene("MapEditor", typeof(EventSystem), typeof(MapEditor), typeof(AIManager), typeof(MapEditor_ToolPanel));
        // What the absent scene and prefabs held, where the code needs it.
        Host.PrefabScripts["m_Panel_Pooler"] = new[] { typeof(Panel_Script) };
        // Keys are "Type.field" for a script's field, or a bare name for a pool or a loaded
        // prefab. Here the sound effect array gets 48 entries, so indexes 0 to 47 exist.
        Host.ArrayLengths["Data_Manager.SFX"] = 48;
        Host.StartsInactive.Add("Data_Manager.m_TopInfo_Stage");     // the stage HUD sits in the game UI, shown when a stage is built
        Host.PrefabScripts["MainSceneScript.stageContents"] = new[] { typeof(UIStageList) };
        Host.ArrayLengths["UIStageItemView.rowCellViews"] = 4;
        Host.PrefabScripts["BlockCreate_Manager.effect_Prefab"] = new[] { typeof(Panel_Script) }; // the mission flyer is a character
        Host.StartsActive.Add("Panel_Script.attr1TypeObject");
        Host.PrefabScripts["Panel_Script.attr1TypeObject3"] = new[] { typeof(SpriteRenderer) }; // the time bomb's sprite
        // The bomb is entry 3 because element renderers are indexed by CellType1 value minus 1 and
        // TimeBomb is 4. This matches the "Panel_Script.attr1TypeObject3" key above. The discarded
        // GetComponent call is kept for its effect on the found object.
        Host.FieldValues["Panel_Script.timeBombCountTxt"] = c => { var t = ((Panel_Script)c).attr1TypeObject[3].transform.Find("timeBombCountTxt"); t.GetComponent<MeshRenderer>(); return t.GetComponent<TextMeshPro>(); }; // on the bomb, drawn by its renderer
        Host.ArrayLengths["BGPanel_Script.floorType"] = 4;              // floor brushes 1..4
        Host.StartsActive.Add("BGPanel_Manager.m_BGRoot");              // the board the cells sit on
        Host.Names["Data_Manager.m_ResultStage_Window"] = "clear_popup";
        Host.PrefabScripts["Data_Manager.m_ResultStage_Window"] = new[] { typeof(ResultStagePopup), typeof(PopupHelper) };
        Host.Names["Data_Manager.m_ItemStorePopup"] = "item_buy_popup";
        Host.PrefabScripts["Data_Manager.m_ItemStorePopup"] = new[] { typeof(ItemStorePopup), typeof(PopupHelper), typeof(PopupClose) };
        // Both tutorial prefabs share one array of scripts.
        Host.PrefabScripts["Tutorial/Tutorial_Stage1"] = Host.PrefabScripts["Tutorial/Tutorial_Classic"] = new[] { typeof(UITutorial), typeof(TutorialSkipButton) }; // its steps are not here: one blank step
        Host.ArrayLengths["UITutorial.tutorials"] = 1;
        Host.ArrayLengths["MapEditor_ToolPanel.imageAssets"] = 17;
        Host.PrefabScripts["MapEditor.savePopup"] = new[] { typeof(MapEditor_SaveAs) };
        // One object carries three ConditionClear scripts.
        Host.PrefabScripts["MapEditor.conditionRoot"] = new[] { typeof(ConditionClear), typeof(ConditionClear), typeof(ConditionClear) };
        Host.StartsActive.Add("MapEditor.conditionRoot");
        // C# gives each foreach pass its own f, so every lambda looks up its own field name.
        // Integer content type makes a `type` command into these fields take whole numbers.
        foreach (var f in new[] { "moveLimit_easy", "moveLimit_normal", "moveLimit_hard", "clearStar3", "clearStar2", "creationLimit", "creationLimitTable_easy",
            "creationLimitTable_normal", "creationLimitTable_hard", "clearScore", "musicNumber", "testStartStage", "testEndStage", "testRepeatCount" })
            Host.FieldValues["MapEditor." + f] = c => { var i = c.transform.Find(f).GetComponent<InputField>(); i.contentType = InputField.ContentType.IntegerNumber; return i; }; // the editor's number fields
        Host.StartsInactive.Add("MapEditor.newMapPopup"); Host.StartsInactive.Add("MapEditor.resetPopup");
        // The scene's silent timer source holds a loop's clip from the start (a game started directly draws its tiles before the first beat).
        Host.FieldValues["Sound_Manager.m_MuteSoundForTimer"] = c => { var g = new GameObject("m_MuteSoundForTimer"); g.transform.SetParent(c.transform, false); var a = g.AddComponent<AudioSource>(); a.clip = AudioClip.Create("timer", 8 * 44100, 2, 44100, false); return a; };
        Host.PrefabScripts["Data_Manager.m_DailyRewardWindow"] = new[] { typeof(DailyRewardPopup), typeof(PopupHelper) };
        Host.PrefabScripts["DailyRewardPopup.bonusType0"] = new[] { typeof(DailyRewardType1) };
        Host.PrefabScripts["DailyRewardPopup.bonusType1"] = new[] { typeof(DailyRewardType2) };
        Host.PrefabScripts["DailyRewardPopup.bonusType2"] = new[] { typeof(DailyRewardType3) };
        Host.PrefabScripts["Button_Manager.m_Mission_Obj"] = new[] { typeof(MissionPopup), typeof(PopupHelper) };
        Host.StartsActive.Add("MissionPopup.m_TotalMissionProgressWindow");
        // Three objects m_MissionButton0..2 are made. Select's i is captured per entry, so
        // m_MissionButton1 calls ClickButton(1).
        Host.FieldValues["MissionPopup.m_MissionButton"] = c => Enumerable.Range(0, 3).Select(i => Wired(c, "m_MissionButton" + i, () => ((MissionPopup)c).ClickButton(i)).gameObject).ToArray();
        Host.FieldValues["MissionPopup.m_MissionAllClear"] = c => Wired(c, "m_MissionAllClear", ((MissionPopup)c).ClickAllClearButton);
        Host.PrefabScripts["Button_Manager.m_RandomGiftPopup"] = new[] { typeof(RandomBoxPopup), typeof(PopupHelper) };
        // The chained assignment gives both arrays three entries.
        Host.ArrayLengths["RandomBoxPopup.randomBoxItem"] = Host.ArrayLengths["RandomBoxPopup.touches"] = 3;
        // The entry's name suffix gives the enum value: randomBoxItem2 gives 2.
        Host.FieldValues["RandomBoxItem.boxType"] = c => (RandomBoxType)EntryIndex(c);              // free, video, VIP chest
        Host.StartsActive.Add("RandomBoxPopup.btnClose");
        // GetComponentsInParent includes the object itself, so a PopupClose on the popup's own
        // object closes that object. With no script named "…Popup" above it, the closer's own
        // object is used.
        Host.FieldValues["PopupClose.root"] = c => (c.GetComponentsInParent<MonoBehaviour>().FirstOrDefault(m => m.GetType().Name.EndsWith("Popup")) ?? (Component)c).gameObject; // closes the popup it sits in
        // One factory serves all five fields; "pupopClose" is the field name as
        // CollectionPreviewPopup declares it.
        Host.FieldValues["RandomBoxPopup.popupClose"] = Host.FieldValues["RandomBoxGetPopup.popupClose"] = Host.FieldValues["RandomBoxVipPopup.popupClose"] =
            Host.FieldValues["MyBGMSettingPopup.popupClose"] = Host.FieldValues["CollectionPreviewPopup.pupopClose"] = c => c.GetComponent<PopupClose>(); // each popup's own closer
        Host.PrefabScripts["Button_Manager.m_RewardGiftPopup"] = new[] { typeof(RewardGiftPopup), typeof(PopupHelper), typeof(PopupClose) }; // the back key closes it
        Host.PrefabScripts["RewardGiftPopup.btnClose"] = new[] { typeof(PopupClose) };                // closes it with no prize
        Host.StartsActive.Add("RewardGiftPopup.btnClose"); Host.StartsActive.Add("RewardGiftPopup.btnAdView");
        Host.PrefabScripts["Button_Manager.m_MyBGMSetting_Obj"] = new[] { typeof(MyBGMSettingPopup), typeof(PopupHelper) };
        Host.ArrayLengths["MyBGMSettingPopup.slots"] = 3;
        // A slot entry named "slots1" gets slotID 1.
        Host.FieldValues["MyBGMSlot.slotID"] = c => EntryIndex(c);
        Host.PrefabScripts["Button_Manager.m_MusicCollect_Obj"] = new[] { typeof(CollectionPopup), typeof(PopupHelper), typeof(PopupClose) };
        Host.PrefabScripts["CollectionPopup.collectionPrefab"] = new[] { typeof(CollectionItem) };
        Host.StartsActive.Add("CollectionPopup.collectionPrefab");      // a prefab is active; its copies show with the popup
        Host.PrefabScripts["Button_Manager.m_BeatSelect_Obj"] = new[] { typeof(BeatSelectPopup), typeof(PopupHelper) };
        // itemCount is set to the number of SOUND_SET values before the popup reads it.
        Host.FieldValues["BeatSelectPopup.scrollSnap"] = c => { var s = c.transform.Find("scrollSnap").GetComponent<ScrollUtil.ScrollSnap>(); s.itemCount = Enum.GetValues(typeof(SOUND_SET)).Length; return s; }; // a cell per album
        Host.PrefabScripts["Data_Manager.m_CollectionPreviewPopup"] = new[] { typeof(PopupHelper) };
        Host.ArrayLengths["MissionPopup.m_MissionSession"] = Host.ArrayLengths["MissionPopup.m_MissionProgressDesc"] = Host.ArrayLengths["MissionPopup.m_MissionProgress"] = Host.ArrayLengths["MissionPopup.m_MissionAchieveDesc"] = 3;
        // Store, settings, language, stats, help, exit and message popups; the back key presses a popup's close (PopupHelper.closeEvent).
        Host.FieldValues["PopupHelper.closeEvent"] = c => { var e = new UnityEngine.Events.UnityEvent(); e.AddListener(() => c.SendMessage("Close", SendMessageOptions.DontRequireReceiver)); return e; };
        Host.FieldValues["BasicPopup.popupCloser"] = c => c.GetComponent<PopupClose>();
        // The loading screen and the basic popup share one array of scripts.
        Host.PrefabScripts["Data_Manager.m_LoadingScreen"] = Host.PrefabScripts["Button_Manager.m_BasicPopup"] = new[] { typeof(PopupHelper), typeof(PopupClose) };
        Host.PrefabScripts["Button_Manager.m_Store_Obj"] = Host.PrefabScripts["Data_Manager.m_StorePopup"] = new[] { typeof(StorePopup), typeof(PopupHelper), typeof(PopupClose) };
        Host.Names["Button_Manager.m_Menu_Obj"] = "setting_popup";
        Host.PrefabScripts["Button_Manager.m_Menu_Obj"] = new[] { typeof(MenuPopup), typeof(PopupHelper), typeof(PopupClose) };
        Host.PrefabScripts["Button_Manager.m_Language_Obj"] = new[] { typeof(LanguagePopup), typeof(PopupHelper) };
        Host.PrefabScripts["Button_Manager.m_Stats_Obj"] = new[] { typeof(StatsPopup), typeof(PopupHelper), typeof(PopupClose) };
        Host.PrefabScripts["StatsPopup.m_DescScript"] = new[] { typeof(PopupHelper), typeof(PopupClose) };
        Host.FieldValues["AnimalPopup.character"] = c => c.transform.Find("character").GetComponent<UICharacter>(); // its own, not the result's
        // All three arrays get 12 entries, so index 0 to 11 line up across them.
        Host.ArrayLengths["StatsPopup.CellObjects"] = Host.ArrayLengths["StatsPopup.CellCountObjects"] = Host.ArrayLengths["StatsPopup.CellCountTexts"] = 12; // one per tier
        Host.PrefabScripts["Button_Manager.m_Help"] = new[] { typeof(HelpPopup), typeof(PopupHelper), typeof(PopupClose) };
        Host.PrefabScripts["Touch_Manager.m_ExitPopup"] = new[] { typeof(ExitPopup), typeof(PopupHelper) };
        // The debug panel: Test_Script and an object per block number, named after it (what SetBlock is handed).
        Host.FieldValues["MainSceneScript.debug_objects"] = c => { var p = c.transform.Find("debug_panel"); p.GetComponent<Test_Script>(); for (int n = 2; n <= 4096; n *= 2) p.Find(n.ToString()); return new[] { p.gameObject }; };
        Host.PrefabScripts["Test_Script.m_Panel_Prefab"] = new[] { typeof(Panel_Script) }; Host.StartsActive.Add("Test_Script.m_Root");
        // The rate window is moved to the result popup's parent and starts hidden, so hiding the
        // result popup does not hide the rate window with it. SetParent with false keeps its local
        // position.
        Host.FieldValues["ResultPopup.m_Rate_Window"] = Host.FieldValues["ResultStagePopup.m_Rate_Window"] = c => // beside the result popup, which hides as it opens
            { var t = c.transform.Find("m_Rate_Window"); t.gameObject.SetActive(false); t.SetParent(c.transform.parent, false); return t.GetComponent<RatePopup>(); };
        Host.Names["Data_Manager.m_GameOver_Window"] = "chance_popup"; Host.Names["Data_Manager.m_Result_Window"] = "result_popup";
        Host.PrefabScripts["Data_Manager.m_GameOver_Window"] = new[] { typeof(ChancePopup), typeof(PopupHelper) };
        Host.PrefabScripts["Data_Manager.m_Result_Window"] = new[] { typeof(ResultPopup), typeof(PopupHelper) };
        Host.PrefabScripts["Data_Manager.m_EndingPopUp"] = new[] { typeof(EndingPopup), typeof(PopupHelper) };
        Host.PrefabScripts["Button_Manager.m_PausePopup"] = new[] { typeof(MenuPopup), typeof(PopupHelper), typeof(PopupClose) };
        Host.PrefabScripts["m_ComboScore_Pooler"] = new[] { typeof(SetTmpText) };    // the combo count that pops up over the board
        // First throws if no object named Data_Manager exists, so this relies on Data_Manager
        // being in the same scene as MainSceneScript.
        Host.FieldValues["MainSceneScript.textCoin"] = c => Host.AllObjects().First(g => g.name == nameof(Data_Manager)).GetComponent<Data_Manager>().m_Label_MainCoin; // the one main coin label
        Host.FieldValues["Data_Manager.SoundManagerParent"] = c => Host.AllObjects().First(g => g.name == nameof(Sound_Manager)).transform; // holds the beat loops
    }

    /// <summary>The placeholder button NAME under the component's object, its click wired to the action as the scene wired it.</summary>
    static Button Wired(Component c, string name, UnityEngine.Events.UnityAction action) { var b = c.transform.Find(name).GetComponent<Button>(); b.onClick.AddListener(action); return b; }

    /// <summary>The index of a placeholder made for an array entry ("slots2" -> 2).</summary>
    static int EntryIndex(Component c) => int.Parse(new string(c.name.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray()));

    /// <summary>
    /// Runs the host for the given seconds at the fixed step Dt.
    /// </summary>
    static void Run(float seconds) => Host.Run(seconds, Dt);

    /// <summary>
    /// The first word picks the command. rest keeps everything after it, spaces included, so a
    /// click target may contain spaces. wait, swipe, key and screen return early: swipe and key
    /// settle on their own, and wait and screen need no settling. click, call, type and pause fall
    /// through to the shared AfterCommand run.
    /// </summary>
    static void Command(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            // The invariant culture makes "0.5" read as half a second under any locale.
            case "wait": Run(float.Parse(w[1], CultureInfo.InvariantCulture)); return;
            case "swipe": Swipe(w[1]); return;
            case "key": Key(w[1]); return;
            case "click": Click(rest); break;
            case "call": Call(w[1], w.Skip(2).ToArray()); break;
            // The text is whatever follows the name, so "type clearScore 1200" sets clearScore to
            // "1200", and text may hold spaces.
            case "type": Type(w[1], rest.Substring(w[1].Length).Trim()); break;
            case "pause": Host.Pause(true); Run(AfterCommand); Host.Pause(false); break;   // home key, then back to the app
            case "screen": Screen(); return;
            default: Console.WriteLine("! unknown command " + w[0]); return;
        }
        Run(AfterCommand);
    }

    /// <summary>A drag across the board: pressed at its centre, moved 60 pixels, released.</summary>
    static void Swipe(string dir)
    {
        // Any word other than the four directions throws, which Main prints as an error.
        Vector3 d = dir switch { "left" => Vector3.left, "right" => Vector3.right, "up" => Vector3.up, "down" => Vector3.down, _ => throw new ArgumentException("left|right|up|down") };
        // The screen centre is used when no board exists, e.g. on the front scene.
        Vector3 start = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
        var board = Data_Manager.Instance != null ? Data_Manager.Instance.m_BGPanel_Manager : null;
        if (board != null && board.m_BoardCenter != null)
        {
            Camera cam = MainSceneScript.Instance != null ? MainSceneScript.Instance.camUI : null;
            // With the UI camera, the board centre's world position becomes pixels. Without it,
            // the world position is used as if it were pixels.
            start = cam != null ? cam.WorldToScreenPoint(board.m_BoardCenter.position) : board.m_BoardCenter.position;
        }
        // The press gets a frame of its own before any movement, so the game sees the touch begin
        // at start.
        Host.MousePosition = start; Host.MouseHeld = true; Host.Frame(Dt);
        // The pointer moves 20, 40, then 60 pixels from start, one frame each, and is released on
        // a fifth frame.
        for (int i = 1; i <= 3; i++) { Host.MousePosition = start + d * (20 * i); Host.Frame(Dt); }
        Host.MouseHeld = false; Host.Frame(Dt);
        Run(AfterCommand);
    }

    static void Key(string combo)
    {
        // "ctrl+s" gives LeftControl and S. Other names are parsed case-insensitively as KeyCode
        // names, so "escape" gives Escape. An unknown name throws from Enum.Parse.
        var keys = combo.Split('+').Select(k => k.ToLowerInvariant() switch
        {
            "ctrl" => KeyCode.LeftControl, "shift" => KeyCode.LeftShift, "alt" => KeyCode.LeftAlt,
            _ => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)
        }).ToList();
        // All keys are held together for exactly one frame, so the game sees the whole combination
        // down in the same frame.
        foreach (var k in keys) Host.KeysHeld.Add(k);
        Host.Frame(Dt);
        foreach (var k in keys) Host.KeysHeld.Remove(k);
        Run(AfterCommand);
    }

    /// <summary>The object NAME (a name or the end of a path); NAME#k is the k-th of that name in the order `screen` lists them.</summary>
    static GameObject Find(string name, bool activeOnly = true)
    {
        // h > 0 keeps a name that starts with # whole. A non-numeric suffix leaves k at 0 and the
        // name unchanged: "OK#2" gives "OK" and k 2, while "OK#x" stays "OK#x".
        int h = name.LastIndexOf('#'), k = 0;
        if (h > 0 && int.TryParse(name.Substring(h + 1), out k)) name = name.Substring(0, h);
        // Matching on the end of the path lets "popup/OK" pick an OK under a popup.
        var all = Host.AllObjects().Where(g => g != null && (!activeOnly || g.activeInHierarchy) && (g.name == name || Host.PathOf(g).EndsWith("/" + name)));
        // Without an index the last match is taken, so "OK#0" and "OK" agree. "OK#5" with three
        // matches gives null.
        return k > 0 ? all.ElementAtOrDefault(k - 1) : all.LastOrDefault();
    }

    /// <summary>Presses the button, toggle or pointer handler on the active object NAME; else the on-screen IMGUI button of that caption.</summary>
    static void Click(string name)
    {
        // Only active objects can be clicked, as on screen.
        GameObject go = Find(name);
        if (go == null)
        {
            // IMGUI captions are tried only when no active object has that name, and the command
            // throws when neither exists.
            if (!GUIHost.Shown.Contains(name)) throw new ArgumentException("no active object or button " + name);
            GUIHost.Click(name);
            return;
        }
        // One Graphic without raycastTarget anywhere in the object or its children blocks the
        // click. This is printed rather than thrown, so the report still runs.
        if (go.GetComponentsInChildren<Graphic>().Any(g => !g.raycastTarget)) { Console.WriteLine("! " + name + " takes no clicks"); return; } // the event system's raycast passes it by
        var data = new PointerEventData(EventSystem.current);
        // The handlers run as down, up, then click, like a tap. |= does not short-circuit, so all
        // three run, and done is true if any handler ran.
        bool done = ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        done |= ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        done |= ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
        if (!done) Console.WriteLine("! " + name + " has nothing to press");
    }

    /// <summary>What a scene button wired to Type.Method does.</summary>
    static void Call(string target, string[] args)
    {
        // The last dot splits target, so "MissionPopup.ClickAllClearButton" gives type
        // MissionPopup and the method ClickAllClearButton.
        int dot = target.LastIndexOf('.');
        Type type = GameAssembly.GetType(target.Substring(0, dot)) ?? throw new ArgumentException("no type " + target.Substring(0, dot));
        string method = target.Substring(dot + 1);
        // A method fits when the given arguments number at least its required parameters and at
        // most all of its parameters. The first fit in GetMethods' result is taken.
        MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length)
            ?? throw new ArgumentException("no public method " + target + " taking " + args.Length + " arguments");
        var all = Host.AllObjects().SelectMany(g => g.GetComponents(type)).ToList();
        // An active instance is preferred. Otherwise any instance is taken, so a hidden popup's
        // method can still be called.
        object self = all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault()
            ?? throw new ArgumentException("no " + type.Name + " in the scene");
        var ps = m.GetParameters();
        // Trailing parameters with no argument get their declared default value.
        object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        m.Invoke(self, values);
    }

    /// <summary>
    /// Turns a command word into a parameter value of type t.
    /// </summary>
    static object Convert(string a, Type t)
    {
        if (t == typeof(string)) return a;
        // Only "1" or "true" in any case give true; any other word, e.g. "yes", gives false.
        if (t == typeof(bool)) return a == "1" || a.Equals("true", StringComparison.OrdinalIgnoreCase);
        // An enum takes either its number or its name: "2" and a case-insensitive member name both
        // work.
        if (t.IsEnum) return int.TryParse(a, out int n) ? Enum.ToObject(t, n) : Enum.Parse(t, a, true);
        // Numbers go through double, so "3" fits an int parameter and "2.7" becomes 3 by Convert's
        // rounding.
        if (t.IsPrimitive) return System.Convert.ChangeType(double.Parse(a, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
        // Anything else names an object, searched among inactive ones too. A component type gives
        // that object's first such component, or null if it has none.
        GameObject go = Find(a, false) ?? throw new ArgumentException("no object " + a);
        return t == typeof(GameObject) ? go : (object)go.GetComponents(t).FirstOrDefault();
    }

    static void Type(string name, string text)
    {
        GameObject go = Find(name) ?? throw new ArgumentException("no active object " + name);
        // onEndEdit is raised after setting the text, as when a user types and leaves the field,
        // so listeners wired to it run.
        if (go.TryGetComponent(out InputField input)) { input.text = text; input.onEndEdit.Invoke(text); return; }
        // FindIndex gives the first option whose caption matches exactly.
        if (go.TryGetComponent(out Dropdown list)) { list.value = list.options.FindIndex(o => o.text == text); return; } // picks the option of that caption
        throw new ArgumentException(name + " is no input field");
    }

    /// <summary>
    /// Returns the visible text of an object, or null when it shows none; Screen and Snapshot use
    /// this.
    /// </summary>
    static string TextOf(GameObject g)
    {
        if (g.transform.lossyScale.x == 0 || g.transform.lossyScale.y == 0) return null; // shrunk to nothing: not seen
        if (g.TryGetComponent(out Renderer r) && !r.enabled) return null;                      // its renderer is off: not drawn
        // A UI Text is checked before TextMeshPro, so an object carrying both reports the UI Text.
        if (g.TryGetComponent(out Text t) && t.enabled) return t.text;
        return g.TryGetComponent(out TMP_Text tmp) && tmp.enabled ? tmp.text : null;
    }

    /// <summary>
    /// Prints active objects with visible text, each with its path and its position rounded to two
    /// decimals (1.234 gives 1.23). It also lists popups, audible playing sources, enabled images
    /// with their sprites, then the IMGUI captions.
    /// </summary>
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
            // A script whose type name contains "Popup" marks its object as a popup. The null
            // check passes over missing script components.
            if (g.GetComponents<MonoBehaviour>().Any(c => c != null && c.GetType().Name.Contains("Popup")))
                Console.WriteLine("  popup " + Host.PathOf(g));
            if (g.TryGetComponent(out AudioSource a) && a.isPlaying && a.volume > 0) Console.WriteLine($"  playing {Host.PathOf(g)}: {a.clip?.name}");
            if (g.TryGetComponent(out Image im) && im.enabled && im.sprite != null) Console.WriteLine($"  image {Host.PathOf(g)}: {im.sprite.name}"); // the art the code chose (a lock, stars)
        }
        foreach (var l in GUIHost.Shown) Console.WriteLine("  gui " + l);
    }

    /// <summary>
    /// One screen state: the scene's name, each object's active flag, and the text of each active
    /// object that shows one.
    /// </summary>
    class State { public string Scene; public Dictionary<GameObject, bool> Active = new(); public Dictionary<GameObject, string> Texts = new(); }

    static State Snapshot()
    {
        var s = new State { Scene = Host.CurrentScene };
        // Only objects with HideFlags.None are recorded, so hidden helper objects never reach the
        // report.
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
        // A scene change prints one line and ends the report, since the whole set of objects
        // differs.
        var now = Snapshot();
        if (now.Scene != old.Scene) { Console.WriteLine("~ scene " + now.Scene); return now; }
        foreach (var kv in now.Active)
        {
            // An object missing from the old snapshot reads as inactive, so a new active object
            // prints as shown and a new inactive one prints nothing.
            old.Active.TryGetValue(kv.Key, out bool was);
            if (kv.Value == was) continue;
            var parent = kv.Key.transform.parent;
            // A child whose parent switched to the same state in this report is left out. A popup
            // shown with five children prints one "+ shown" line. A parent absent from the old
            // snapshot counts as switched.
            bool parentSame = parent != null && now.Active.TryGetValue(parent.gameObject, out bool pa) && pa == kv.Value
                && (!old.Active.TryGetValue(parent.gameObject, out bool pw) || pw != pa);
            if (!parentSame) Console.WriteLine((kv.Value ? "+ shown " : "- hidden ") + Host.PathOf(kv.Key));
        }
        // New or changed texts are printed; a text that disappeared prints nothing of its own.
        foreach (var kv in now.Texts)
            if (!old.Texts.TryGetValue(kv.Key, out string t) || t != kv.Value)
                Console.WriteLine($"~ {Host.PathOf(kv.Key)}: {kv.Value}");
        return now;
    }
}
