/*
 * Drives the map editor through a separate host process, then checks what the host printed and the
 * stage JSON files left in the run's save folder. Each test builds its commands with Editor, which
 * puts the editor-opening commands first, and hands them to HostRun.Play. After cuts the printed
 * text at each "\n> " prompt so that an assertion sees only what followed one command. Folder,
 * Saved and Shipped find and parse working-folder and shipped stage files. Tests that need stages
 * on disk write them before playing, and one test plays twice on the same HostRun so the second
 * run loads what the first saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The map editor scene and its AI tester, played through the host.</summary>
    public class EditorTests
    {
        /// <summary>
        /// The number after # picks one cell clone in this order. The top row comes first, and the
        /// saved file gives it the highest y: on a 4x4 map #1 is saved as (0,3) and #16 as (3,0),
        /// and on a 5x5 map #25 is (4,0).
        /// </summary>
        const string Cell = "click root/cellPrefab(Clone)#";      // cells: column by column, each from the top row down
        /// <summary>
        /// Tool #n places 2 to the power n-1: #3 gives 4, #7 gives 64 and #10 gives 512, which are
        /// the values the saved files and screens below show.
        /// </summary>
        const string Numbers = "click group2/toolItemPrefab(Clone)#"; // #1 remove, #2 the 2, #3 the 4 ... #13 the 4096
        /// <summary>
        /// Every editor test starts with these two commands: a wait, then the call that switches to
        /// the editor scene.
        /// </summary>
        static readonly string[] Open = { "wait 3", "call MainSceneScript.OnMapEditor" };

        /// <summary>
        /// Declared in the order of the saved integers, so a cast turns a file's mapType into the
        /// name the AI tester prints: Flag is 2, Bush is 5 and Double is 7, as the tests below save
        /// and read them.
        /// </summary>
        enum MissionKind { Basic, Classic, Flag, Fruit, Tile, Bush, Score, Double, Triple, Bomb } // the stage file's mapType

        static string[] Editor(params string[] commands) => Open.Concat(commands).ToArray();

        /// <summary>
        /// The editor's working folder for name, under StreamingAssets in the run's save folder.
        /// The editor prints this same path as its working folder, which the first test checks.
        /// </summary>
        static string Folder(HostRun run, string name = "Normal") => Path.Combine(run.SaveDir, "StreamingAssets", name);

        /// <summary>
        /// Parses a stage file of the Normal folder only. It throws if the file is missing, so a
        /// test that calls it also shows that the save happened.
        /// </summary>
        static JsonElement Saved(HostRun run, string file = "1.json") =>
            JsonDocument.Parse(File.ReadAllText(Path.Combine(Folder(run), file))).RootElement;

        /// <summary>What the host printed after the n-th command that starts with cmd (0 = the first).</summary>
        static string After(string output, string cmd, int n = 0)
        {
            // The host echoes each command after a "\n> " prompt, so every piece starts with its
            // command and runs to the next prompt. StartsWith is a prefix match: "call
            // MainSceneScript.OnStagePlay" also finds "... 0", and n counts every command that
            // shares the prefix.
            var parts = output.Split("\n> ").Where(p => p.StartsWith(cmd)).ToArray();
            // An n past the last match gives an empty string, so Contains fails and DoesNotContain
            // passes instead of an index exception being thrown.
            return n < parts.Length ? parts[n] : "";
        }

        /// <summary>
        /// Reads a stage shipped next to the test binaries under Resources/stage/Normal, e.g. stage
        /// 1 from 1.json.
        /// </summary>
        static string Shipped(int stage) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "stage", "Normal", stage + ".json"));

        /// <summary>Puts shipped stages into the working folder Normal as 1.json, 2.json ...</summary>
        static void ShipStages(HostRun run, params int[] stages)
        {
            Directory.CreateDirectory(Folder(run));
            // The i-th listed stage becomes (i+1).json whatever its own number: ShipStages(run, 1,
            // 2) writes 1.json and 2.json, and ShipStages(run, 5) would write shipped stage 5 as
            // 1.json.
            for (int i = 0; i < stages.Length; i++) File.WriteAllText(Path.Combine(Folder(run), (i + 1) + ".json"), Shipped(stages[i]));
        }

        /// <summary>
        /// First run: a 4x4 map with a 64 at cell #1 and group3 tool #2 at cell #16, a flag mission
        /// and a hard move limit of 15, saved as 1.json. Second run on the same folder: edits, a
        /// stage change through the save prompt, and switches between the Normal and Hard folders,
        /// some cancelled and some saved.
        /// </summary>
        [Fact]
        public void EditSaveReloadAndSwitchFolderKeepsTheMapAndBacksUpTheOldFile()
        {
            var run = new HostRun();
            string first = run.Play(Editor(
                "type resetPopup/mapSize MAP_4x4", "click resetPopup/create",
                Numbers + "7", Cell + "1", "click group3/toolItemPrefab(Clone)#2", Cell + "16",
                "click mapMissionType_flag", "type moveLimit_hard 15", "click saveBtn"));
            Assert.Contains("working foloder : " + Folder(run), first);
            Assert.DoesNotContain("\n! ", first);
            var map = Saved(run);
            // Flag is saved as mapType 2, and a 4x4 map as mapSize 1.
            Assert.Equal(2, map.GetProperty("mapType").GetInt32());
            Assert.Equal(1, map.GetProperty("mapSize").GetInt32());
            // The cell is found by its coordinates: cell #1 is x 0 in the top row, which the file
            // stores as y 3.
            var cell = map.GetProperty("stages").EnumerateArray().First(c => c.GetProperty("x").GetInt32() == 0 && c.GetProperty("y").GetInt32() == 3);
            Assert.Equal(64, cell.GetProperty("uid").GetInt32());

            Directory.CreateDirectory(Folder(run, "Hard"));
            // The Hard copy differs only in the 64 turned into 128, so the screen shows which
            // folder's stage 1 is loaded. The replacement relies on the saved file's exact "uid":
            // 64, formatting.
            File.WriteAllText(Path.Combine(Folder(run, "Hard"), "1.json"), File.ReadAllText(Path.Combine(Folder(run), "1.json")).Replace("\"uid\": 64,", "\"uid\": 128,"));
            // Trace: the 2 put in cell #2 is unsaved, so Next prompts, and save stores it and
            // opens stage 2. Prev returns to stage 1, and the switch to Hard loads at once. Cell
            // #3 then gets an unsaved 2. The switch to Normal prompts and is cancelled, then
            // prompts again and saves into Hard before switching. Cell #4 edits Normal, and both
            // switches back to Hard are cancelled.
            string second = run.Play(Editor("screen", Numbers + "2", Cell + "2", "click levelSelectNext", "click savePopup/save",
                "click levelSelectPrev", "type workingFolder Hard",
                Cell + "3", "type workingFolder Normal", "click savePopup/cancel", "type workingFolder Normal", "click savePopup/save",
                Cell + "4", "type workingFolder Hard", "click savePopup/cancel", "type workingFolder Hard", "click savePopup/cancel"));
            string shown = After(second, "screen");
            // The map saved by the first run is loaded on opening: the 64 and the text Stone are
            // both on screen.
            Assert.Contains("MapEditor/root/cellPrefab(Clone)/cellText (0,0): 64", shown);
            Assert.Contains("MapEditor/root/cellPrefab(Clone)/cellText (0,0): Stone", shown);
            Assert.Contains("+ shown MapEditor/savePopup", After(second, "click levelSelectNext"));
            // Saving from the prompt goes on to stage 2, whose name field shows the folder name
            // and Stage2 on two lines.
            Assert.Contains("~ MapEditor/resetPopup/mapName: Normal\nStage2", After(second, "click savePopup/save"));
            // The save writes backup_1_1.json with the file as it stood before, without the new 2,
            // and writes 1.json with it.
            Assert.DoesNotContain("\"uid\": 2,", File.ReadAllText(Path.Combine(Folder(run), "backup_1_1.json")));
            Assert.Contains(Saved(run).GetProperty("stages").EnumerateArray(), c => c.GetProperty("uid").GetInt32() == 2);
            // Nothing was edited after the save, so this switch loads Hard's stage 1 at once,
            // showing its 128.
            Assert.Contains("cellText: 128\n", After(second, "type workingFolder Hard"));
            // Saved from the prompt of a folder switch: into the folder the map came from.
            Assert.Contains("\"uid\": 2,", File.ReadAllText(Path.Combine(Folder(run, "Hard"), "1.json")));
            // The Hard map was not written into Normal's 1.json.
            Assert.DoesNotContain("\"uid\": 128,", File.ReadAllText(Path.Combine(Folder(run), "1.json")));
            // A cancelled switch returns to the folder being left, whichever it is, so it can be asked again.
            Assert.Contains("+ shown MapEditor/savePopup", After(second, "type workingFolder Normal", 1));
            Assert.Contains("+ shown MapEditor/savePopup", After(second, "type workingFolder Hard", 2));
        }

        /// <summary>
        /// A 3x3 map with 512s at cells #1 and #4, both in the top row, and a hard move limit of 9
        /// is saved and played in the New_UI scene. The menu then opens the first stage of the
        /// list.
        /// </summary>
        [Fact]
        public void PlayLoadsNewUiWithTheMapJustSaved()
        {
            string output = new HostRun().Play(Editor(
                "type resetPopup/mapSize MAP_3x3", "click resetPopup/create",
                Numbers + "10", Cell + "1", Cell + "4", "type moveLimit_hard 9", "click saveBtn",
                "click playBtn", "wait 5", "screen", "swipe left", "call Button_Manager.Button_MainMenuStage", "wait 5", "call MainSceneScript.OnStagePlay 0"));
            Assert.Contains("~ scene New_UI", output);
            string screen = After(output, "screen");
            // Both 512s are on the board, whatever their screen positions.
            Assert.Equal(2, Regex.Matches(screen, @"m_BlockNumText \([^)]*\): 512").Count);
            Assert.Contains("Data_Manager/m_TopInfo_Stage/moveCount (0,0): 9", screen);
            string move = After(output, "swipe left");
            // Swiping left joins the two top-row 512s into 1024 and uses one of the 9 moves,
            // leaving 8.
            Assert.Matches(@"m_BlockNumText: 1024\n", move);
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/moveCount: 8", move);
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/moveCount: 15", After(output, "call MainSceneScript.OnStagePlay")); // the list's stage 1 is the shipped one
        }

        /// <summary>
        /// Stages 1 and 2 are shipped into Normal, and each test runs twice because the repeat
        /// count is 2. The current-stage test runs 1.json, and the range test asks for stages 1 to
        /// 3 of the working folder. The later clicks step through result pages and the generator,
        /// whose screens are checked by index in order.
        /// </summary>
        [Fact]
        public void AiTesterRunsTheCurrentStageAndTheRangeOfTheWorkingFolder()
        {
            var run = new HostRun();
            ShipStages(run, 1, 2);
            var stage1 = Saved(run);
            // The cast turns stage 2's saved mapType into the name the result page prints.
            string type2 = ((MissionKind)Saved(run, "2.json").GetProperty("mapType").GetInt32()).ToString();
            string output = run.Play(Editor("type testRepeatCount 2", "call MapEditor.TestCurrent", "wait 5", "screen",
                "click 취소/닫기", "type testStartStage 1", "type testEndStage 3", "call MapEditor.TestDefault", "wait 12", "screen",
                "click 이전", "screen", "click 취소/닫기", "screen", "call MapEditor.TestGenerate", "click 이전", "screen"));
            string current = After(output, "screen", 0), range = After(output, "screen", 1);
            Assert.Contains("gui == 테스터(현재) 작업시작 ==", current);
            // One numbered line per repeat, 1 and 2, each a run of dots followed by its result
            // word.
            Assert.Matches(@"테스트 시작 : .*/Normal/1\.json\n1\.+(Fail|Sucess)\n2\.+(Fail|Sucess)\n", current);
            Assert.Contains("gui Result", current);
            // The result page names the stage's mission type and shows its clear score and first
            // move limit before a slash, with a measured number after it. These two lines are
            // separated by \r\n, unlike the rest of the output.
            Assert.Contains("MapMissionType :     " + (MissionKind)stage1.GetProperty("mapType").GetInt32(), current);
            Assert.Matches($@"Score :     {stage1.GetProperty("clearScore")}/\d+\r\nMoveLimit : {stage1.GetProperty("moveLimitArray")[0]}/\d+", current);

            Assert.Contains("gui == 테스터 작업시작 ==", range);
            Assert.Matches(@"/Normal/1\.json\n1\.+(Fail|Sucess)\n2\.+(Fail|Sucess)\n테스트 시작 : .*/Normal/2\.json\n1\.+(Fail|Sucess)\n2\.+(Fail|Sucess)\n\s*gui Result", range); // no 3.json: the range ends
            Assert.Contains("MapMissionType :     " + type2, range);
            // The first result line that is a bare number after gui is taken as the latest; the
            // next screen must show the number before it.
            int latest = int.Parse(Regex.Match(range, @"gui (\d+)\n").Groups[1].Value);
            Assert.Contains($"gui {latest - 1}\n", After(output, "screen", 2));      // "previous" from Auto: the one before the latest
            // After the close button the screen shows no gui text at all.
            Assert.DoesNotContain("gui ", After(output, "screen", 3));
            Assert.Contains("gui == 제네레이터 작업시작 ==", After(output, "screen", 4)); // no results yet, Auto off
            // No exception was printed anywhere in the run, stderr included.
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("gui Auto\n", After(output, "screen", 4));
        }

        /// <summary>
        /// On a 3x3 map, a 2 in cell #1 is undone and redone with both redo keys, then 4s go into
        /// cells #2 and #3 around an undo. Each press of the save button is followed by an undo,
        /// and whether Next prompts depends on whether the edits still match the last save. At the
        /// end, a stage field of 9999 followed by Next opens stage 10000.
        /// </summary>
        [Fact]
        public void UndoRedoStepThroughTheEditsAndTheSavePointDecidesThePrompt()
        {
            string output = new HostRun().Play(Editor(
                "type resetPopup/mapSize MAP_3x3", "click resetPopup/create",
                Numbers + "2", Cell + "1", "key ctrl+z", "key ctrl+shift+z", "key ctrl+z", "key ctrl+y",
                Numbers + "3", Cell + "2", "key ctrl+z", Cell + "3", "key ctrl+y",
                "click saveBtn", "key ctrl+z", Cell + "4", "click levelSelectNext", "click savePopup/cancel",
                "click saveBtn", "key ctrl+z", "click levelSelectNext", "click savePopup/cancel", "key ctrl+y", "click levelSelectNext",
                "type levelSelectField 9999", "click levelSelectNext"));
            // Each cell edit prints a line with this prefix followed by the cell's new text.
            const string Text = "~ MapEditor/root/cellPrefab(Clone)/cellText: ";
            Assert.Contains(Text + "2", After(output, Cell + "1"));
            // Undo leaves the cell empty, so the change line ends right after the prefix. Adding
            // "\n" lets it match even when that line is the last in the piece.
            Assert.Contains(Text + "\n", After(output, "key ctrl+z", 0) + "\n");
            Assert.Contains(Text + "2", After(output, "key ctrl+shift+z"));
            Assert.Contains(Text + "\n", After(output, "key ctrl+z", 1) + "\n");
            Assert.Contains(Text + "2", After(output, "key ctrl+y", 0));
            // A new edit after an undo drops the undone one: redo then does nothing.
            Assert.Contains(Text + "4", After(output, Cell + "3"));
            // The second ctrl+y prints no cell change at all.
            Assert.DoesNotContain(Text, After(output, "key ctrl+y", 1));
            // Undone past the save and edited anew: the saved state is gone, so the prompt shows.
            Assert.Contains("+ shown MapEditor/savePopup", After(output, "click levelSelectNext", 0));
            // Undone past the save: the prompt; redone back to it: no prompt, the next stage opens.
            Assert.Contains("+ shown MapEditor/savePopup", After(output, "click levelSelectNext", 1));
            // The last redo restores the 4 just undone, which brings the map back to the saved
            // state.
            Assert.Contains(Text + "4", After(output, "key ctrl+y", 2));
            // Back at the saved state, Next opens the next stage without asking, and the reset
            // popup shows.
            string next = After(output, "click levelSelectNext", 2);
            Assert.DoesNotContain("savePopup", next);
            Assert.Contains("+ shown MapEditor/resetPopup", next);
            Assert.Contains("Stage10000", After(output, "click levelSelectNext", 3)); // the last stage is reached before the wrap
        }

        /// <summary>
        /// Builds a 5x5 bush map with a 4 at cell #1 stacked with several group tools, a group3
        /// tool at cell #25, wall brick #2, a second goal of three 256s and limits, then saves. It
        /// then creates and saves stage 2, and types a clear score larger than an int before saving
        /// and going back.
        /// </summary>
        [Fact]
        public void SavedFileHoldsLayersWallsGoalsAndLimitsInTheStageFormat()
        {
            var run = new HostRun();
            string output = run.Play(Editor(
                "type resetPopup/mapSize MAP_5x5", "click resetPopup/create",
                Numbers + "3", Cell + "1",
                "click group1/toolItemPrefab(Clone)#5", Cell + "1", Cell + "1", "click group1/toolItemPrefab(Clone)#6", Cell + "1",
                "click group1/toolItemPrefab(Clone)#8", Cell + "1", "click group1/toolItemPrefab(Clone)#12", Cell + "1",
                "click group3/toolItemPrefab(Clone)#10", Cell + "1", "click group4/toolItemPrefab(Clone)#6", Cell + "1",
                "click group3/toolItemPrefab(Clone)#5", Cell + "25",
                "click group1/toolItemPrefab(Clone)#15", "click root_bricks/brickPrefab(Clone)#2",
                "type conditionRoot/dropdown#2 256", "type conditionRoot/count#2 3",
                "type moveLimit_hard 12", "type moveLimit_easy 40", "type clearStar3 900", "type creationLimit 2",
                "click mapMissionType_bush", "click saveBtn",
                "click levelSelectNext", "click resetPopup/create", "click saveBtn",
                "type clearScore 99999999999", "click saveBtn", "click levelSelectPrev"));
            string text = File.ReadAllText(Path.Combine(Folder(run), "1.json"));
            // The file is written indented over several lines, with a space after each colon, as
            // the next check needs.
            Assert.Contains("\n", text);
            Assert.Contains("\"mapType\": 5,", text);
            var map = Saved(run);
            // A 5x5 map is saved as mapSize 2.
            Assert.Equal(2, map.GetProperty("mapSize").GetInt32());
            // bricks holds 81 flags; only index 63, set by brick #2, is true.
            Assert.Equal(81, map.GetProperty("bricks").GetArrayLength());
            // Maps each flag to its index or to -1, then keeps the indexes of the true flags.
            Assert.Equal(new[] { 63 }, map.GetProperty("bricks").EnumerateArray().Select((b, i) => b.GetBoolean() ? i : -1).Where(i => i >= 0));
            var cells = map.GetProperty("stages").EnumerateArray().ToArray();
            Assert.Equal(25, cells.Length);
            var top = cells[0];
            // The first and last saved cells are cells #1 and #25: cells[0] is at (0,4) with its 4
            // as uid, and cells[24] is at (4,0).
            Assert.Equal((0, 4, 4, 1), (top.GetProperty("x").GetInt32(), top.GetProperty("y").GetInt32(), top.GetProperty("uid").GetInt32(), top.GetProperty("blockType").GetInt32()));
            // The tools put on cell #1 are kept in its attribute fields.
            Assert.Equal((4, 1, 1, 3), (top.GetProperty("attrType1").GetInt32(), top.GetProperty("attrValue1").GetInt32(), top.GetProperty("attrType2").GetInt32(), top.GetProperty("attrType3").GetInt32()));
            Assert.Equal((4, 0, 5), (cells[24].GetProperty("x").GetInt32(), cells[24].GetProperty("y").GetInt32(), cells[24].GetProperty("blockType").GetInt32()));
            var tile = map.GetProperty("tiles")[0];
            // The first tile has floor 2 and target block 32, while the second tile's target is
            // -1.
            Assert.Equal((2, 32), (tile.GetProperty("floor").GetInt32(), tile.GetProperty("targetBlock").GetInt32()));
            Assert.Equal(-1, map.GetProperty("tiles")[1].GetProperty("targetBlock").GetInt32());
            var goals = map.GetProperty("conditionClears");
            // Three goal rows: the second is the typed 256 x 3, and the first holds 2 with count
            // 0.
            Assert.Equal(3, goals.GetArrayLength());
            Assert.Equal((256, 3), (goals[1].GetProperty("blockID").GetInt32(), goals[1].GetProperty("count").GetInt32()));
            Assert.Equal((2, 0), (goals[0].GetProperty("blockID").GetInt32(), goals[0].GetProperty("count").GetInt32()));
            // Hard 12 and easy 40 are as typed, with 22 between them. Spaces and line breaks are
            // stripped from the raw JSON before comparing.
            Assert.Equal("[12,22,40]", map.GetProperty("moveLimitArray").GetRawText().Replace(" ", "").Replace("\n", ""));
            Assert.Equal("[1,2,3]", map.GetProperty("creationLimitTable").GetRawText().Replace(" ", "").Replace("\n", ""));
            // clearScore is 0 because none was typed for this map.
            Assert.Equal((2, 900, 0), (map.GetProperty("creationLimit").GetInt32(), map.GetProperty("clearStar3").GetInt32(), map.GetProperty("clearScore").GetInt32()));
            // The new map after it starts with empty move limits, and a score too large to save keeps it unsaved.
            Assert.Equal("[0,0,0]", Saved(run, "2.json").GetProperty("moveLimitArray").GetRawText().Replace(" ", "").Replace("\n", ""));
            Assert.Contains("+ shown MapEditor/savePopup", After(output, "click levelSelectPrev"));
        }

        /// <summary>
        /// Ships stage 1 with its mapType rewritten to 7 (Double), opens it in the editor and saves
        /// without editing. The type survives the load and save, and the save still writes
        /// backup_1_1.json.
        /// </summary>
        [Fact]
        public void LoadingAndSavingADoubleStageKeepsItsMissionType()
        {
            var run = new HostRun();
            Directory.CreateDirectory(Folder(run));
            // The regex allows any spacing after the colon, so it matches the shipped file
            // whatever its formatting.
            File.WriteAllText(Path.Combine(Folder(run), "1.json"), Regex.Replace(Shipped(1), @"""mapType"":\s*\d+", @"""mapType"":7"));
            run.Play(Editor("click saveBtn"));
            Assert.Equal(7, Saved(run).GetProperty("mapType").GetInt32());
            Assert.True(File.Exists(Path.Combine(Folder(run), "backup_1_1.json")));
        }
    }
}
