/*
 * Runs classic mode end to end through HostRun and checks both what the program prints and the
 * files it leaves in SaveDir. Each test seeds a save directory with player prefs, and often a
 * mid-game board, then plays a command script from program start. It then parses the output for
 * shown popups, board numbers, score and coin labels. Boards are written and read back as four
 * rows from the top, with "." for an empty cell, and turned into panel positions whose y counts up
 * from the bottom. Several tests reuse one run across Play calls, so prefs such as the high score
 * and the game save carry from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Classic mode: swipes, merges, score and combo, beat loops, game over, continue, result, ending, resume, retry, pause menu, stats, free coins and interstitials.</summary>
    public class ClassicTests
    {
        /// <summary>
        /// Command that enters classic mode; Play sends it after the start-up steps, and the
        /// pause-menu test puts it in its own script.
        /// </summary>
        const string Classic = "call MainSceneScript.OnClassic";
        // No merge anywhere; a swipe right fills the last cell and ends the game whatever the new tile is.
        const string Over = "2 4 2 4/4 2 4 2/64 4 2 4/16 8 32 .";

        /// <summary>A player who has played classic before (no tutorial); plays/ sets a few more saved counters.</summary>
        static HostRun Player()
        {
            var run = new HostRun();
            // File.WriteAllText does not create folders, so the save directory must exist before
            // the prefs file is written.
            Directory.CreateDirectory(run.SaveDir);
            // Later tests add keys by replacing the text "ints":{ written here, so its exact form
            // matters.
            File.WriteAllText(Path.Combine(run.SaveDir, "playerprefs.json"), "{\"ints\":{\"ClassicPlayTime\":1,\"TotalPlayTime\":0,\"LastGiftpopup\":0},\"floats\":{},\"strings\":{}}");
            return run;
        }

        /// <summary>A classic game left mid-way: rows from the top, "." for an empty cell.</summary>
        static HostRun Saved(string board, int score = 0, int continues = 0, HostRun run = null)
        {
            // With no run given, a fresh Player is made; passing an existing run overwrites only
            // the game file and keeps its prefs, such as a HighScore from an earlier Play.
            run ??= Player();
            var cells = new List<string>();
            string[] rows = board.Split('/');
            // The board needs four rows of four space-separated entries; fewer throws
            // IndexOutOfRangeException.
            for (int r = 0; r < 4; r++)
            {
                string[] v = rows[r].Split(' ');
                // Row r from the top becomes m_PosY 3 - r, so y counts up from the bottom: "2048
                // 2048 . ." as the fourth row puts both tiles at PosY 0, PosX 0 and 1.
                for (int x = 0; x < 4; x++)
                    if (v[x] != ".") cells.Add($"{{\"m_BlockNum\":{v[x]},\"m_PosX\":{x},\"m_PosY\":{3 - r},\"blockType\":1,\"attrValue1\":-1}}");
            }
            // The file holds JSON despite its .bin name, with an empty m_TempAddScore list.
            File.WriteAllText(SaveFile(run), $"{{\"m_Score\":{score},\"m_ContinueCount\":{continues},\"m_TempAddScore\":[],\"m_PanelList\":[{string.Join(",", cells)}]}}");
            return run;
        }

        static string SaveFile(HostRun run) => Path.Combine(run.SaveDir, "GameSceneData.bin");

        /// <summary>The saved game (written when the game is left or quit): board rows from the top, score, continues.</summary>
        static (string board, int score, int continues) Saved(HostRun run)
        {
            // ReadAllText throws FileNotFoundException when there is no save, so tests that expect
            // the save to be deleted check File.Exists instead.
            var j = JsonNode.Parse(File.ReadAllText(SaveFile(run)));
            var b = new string[4, 4];
            // The inverse of the writer: PosY 0 lands in row 3, the bottom, and a cell that no
            // panel names stays null.
            foreach (var p in j["m_PanelList"].AsArray()) b[(int)p["m_PosX"], 3 - (int)p["m_PosY"]] = p["m_BlockNum"].ToString();
            // Each row lists its columns left to right, with null printed as ".", so the result
            // compares directly with strings given to the writer.
            string rows = string.Join("/", Enumerable.Range(0, 4).Select(r => string.Join(" ", Enumerable.Range(0, 4).Select(x => b[x, r] ?? "."))));
            return (rows, (int)j["m_Score"], (int)j["m_ContinueCount"]);
        }

        static int Pref(HostRun run, string key) => (int)JsonNode.Parse(File.ReadAllText(Path.Combine(run.SaveDir, "playerprefs.json")))["ints"][key];

        /// <summary>From the program's start into classic; the first run of a day claims the login reward that covers the screen.</summary>
        static string Play(HostRun run, bool firstToday, params string[] commands) =>
            run.Play(new[] { "wait 5" }.Concat(firstToday ? new[] { "call DailyRewardPopup.GetButton", "wait 1" } : new string[0])
                .Concat(new[] { Classic, "wait 3" }).Concat(commands).ToArray());

        /// <summary>
        /// Cuts from the last echo of the command, so when a command repeats, as screen does, only
        /// the last one and what follows are kept; a command absent from the output gives index -1
        /// and Substring throws.
        /// </summary>
        static string After(string output, string command) => output.Substring(output.LastIndexOf("> " + command));

        /// <summary>The numbers that `screen` shows on the board, by position.</summary>
        static List<(string pos, int n)> Tiles(string screen) =>
            Regex.Matches(screen, @"Panel_root/m_Panel_Pooler \d+/m_BlockNumText (\(\S+\)): (\d+)").Select(m => (m.Groups[1].Value, int.Parse(m.Groups[2].Value))).ToList();

        /// <summary>
        /// Takes the last main-coin value printed, the one current at the end of the text; the
        /// optional group allows a position suffix on the label, and no match makes Last throw.
        /// </summary>
        static int Coins(string output) => Regex.Matches(output, @"m_Label_MainCoin(?: \(\S+\))?: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).Last();

        /// <summary>The board after one move: as expected, plus one new 2 or 4 in a cell left empty.</summary>
        static void AssertOneNewTile(string expected, string actual)
        {
            // Both boards split on '/' and ' ' into 16 entries, so index i names the same cell in
            // each.
            string[] e = expected.Split('/', ' '), a = actual.Split('/', ' ');
            var diff = Enumerable.Range(0, 16).Where(i => e[i] != a[i]).ToList();
            // Passes only if exactly one cell differs, it was "." in expected, and it now holds 2
            // or 4.
            Assert.True(diff.Count == 1 && e[diff[0]] == "." && (a[diff[0]] == "2" || a[diff[0]] == "4"), expected + " + one new tile, got " + actual);
        }

        [Fact]
        public void ClassicStartsWithAFullBoardOfTwosAndASwipeMergesScoresSpawnsAndTheBeatFollows()
        {
            var run = Player();
            string o = Play(run, true, "screen", "swipe left", "wait 8", "screen");
            // Takes the text before the swipe and then its last screen, which is the script's
            // first screen; After on the whole output would find the second one.
            string start = After(o.Substring(0, o.IndexOf("> swipe left")), "screen");
            var tiles = Tiles(start);
            Assert.Equal(16, tiles.Count(t => t.n == 2));
            Assert.Equal(16, tiles.Select(t => t.pos).Distinct().Count());
            Assert.Contains("playing Sound_Manager/child0: SetA0", start);       // the loop of the 2s
            // Each row 2 2 2 2 makes two 4s worth four points each, eight merges in all: 32.
            Assert.Contains("~ Data_Manager/m_TopInfo_Classic/m_ScoreAddAnimation: + 32", o);
            string end = After(o, "screen");
            // Eight merged 4s plus the one new tile; that tile may itself be a 4, hence "at least
            // 8" below.
            Assert.Equal(9, Tiles(end).Count);
            Assert.True(Tiles(end).Count(t => t.n == 4) >= 8);
            Assert.Contains("playing Sound_Manager/child1: SetA1", end);         // the loop of the 4s joins at the next bar
            Assert.Contains("m_ScoreAddZoomLabel (0,0): 32", end);
            var (board, score, _) = Saved(run);                                   // quitting mid-game saves it
            AssertOneNewTile("4 4 . ./4 4 . ./4 4 . ./4 4 . .", board);
            Assert.Equal(32, score);
        }

        [Fact]
        public void TheFirstClassicStartShowsItsTutorialAndSkipClosesIt()
        {
            // A bare HostRun has no Player prefs, so classic counts as never played.
            string o = Play(new HostRun(), true, "call TutorialSkipButton.OnSkip", "swipe left");
            Assert.Contains("+ shown Data_Manager/TutorialRoot/Tutorial_Classic(Clone)", o.Substring(0, o.IndexOf("> call TutorialSkipButton")));
            Assert.Contains("- hidden Data_Manager/TutorialRoot/Tutorial_Classic(Clone)", After(o, "call TutorialSkipButton"));
            Assert.Contains("m_ScoreAddAnimation: + 32", After(o, "swipe left"));   // the board takes swipes again
        }

        [Fact]
        public void GameOverOffersAChanceAVideoContinuesAndGivingUpShowsTheResultWithCoinsAndTheHighScore()
        {
            var run = Saved(Over, 1000);
            // Swiping right leaves no move and opens the chance popup; btnContinue takes the video
            // route.
            string o = Play(run, true, "swipe right", "wait 2", "click btnContinue", "wait 1");
            Assert.Contains(" G A M E O V E R ", o);
            Assert.Contains("+ shown Data_Manager/chance_popup", o);
            Assert.Contains("~ Data_Manager/chance_popup/failText: No more room to move!", o);
            string video = After(o, "click btnContinue");
            Assert.Contains("[Ads] rewarded video shown, watched to the end, rewarded", video);
            Assert.Contains("- hidden Data_Manager/chance_popup", video);
            Assert.DoesNotContain("m_Label_MainCoin", video);                       // a video continue costs nothing
            Assert.Equal(13, Saved(run).board.Split('/', ' ').Count(c => c != "."));  // three tiles removed, play goes on

            // Rewrites the same start on the same run, whose prefs persist.
            Saved(Over, 1000, run: run);
            o = Play(run, false, "screen", "swipe right", "wait 2", "call Button_Manager.GameOver_GiveUp2 chance_popup", "wait 4");
            // Coins shown on the first screen, before the game ends.
            int before = Coins(o.Substring(0, o.IndexOf("> swipe right")));
            string result = After(o, "call Button_Manager.GameOver_GiveUp2");
            Assert.Contains("+ shown Data_Manager/result_popup", result);
            // Over's tiles add up to 154; with the new 2 or 4 that is 156 or 158, doubled to 312
            // or 316, on top of the saved 1000.
            int score = int.Parse(Regex.Match(result, @"result_popup/m_Label_Score: (\d+)").Groups[1].Value);
            Assert.Contains(score, new[] { 1312, 1316 });                        // each tile adds twice its number; the new one is a 2 or a 4
            Assert.Contains("~ Data_Manager/result_popup/m_Label_GetCoin: 3", result);  // score / 400
            // 1312 / 400 and 1316 / 400 both truncate to 3, and the coin label rises by exactly
            // that.
            Assert.Equal(before + 3, Coins(result));
            Assert.False(File.Exists(SaveFile(run)));
            Assert.Equal(score, Pref(run, "HighScore"));

            // A game from score 0 ends far below the first result, so the top bar and the result
            // popup must show the earlier high score, and the pref must stay unchanged.
            Saved(Over, 0, run: run);
            o = Play(run, false, "swipe right", "wait 2", "call Button_Manager.GameOver_GiveUp2 chance_popup", "wait 4");
            Assert.Contains("~ Data_Manager/m_TopInfo_Classic/highScore: " + score, o);
            Assert.Contains("~ Data_Manager/result_popup/m_Label_HighScore: Best " + score, o);
            Assert.Equal(score, Pref(run, "HighScore"));
        }

        [Fact]
        public void ReachingFourThousandNinetySixOpensTheEndingThenTheResult()
        {
            // The bottom 2048s merge left into a 4096 in the bottom-left cell.
            var run = Saved("2 4 8 16/. . . ./. . . ./2048 2048 . .", 40000);
            string prefs = Path.Combine(run.SaveDir, "playerprefs.json");
            File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"ints\":{", "\"ints\":{\"GetNum_Cell_2048\":8,"));   // the 2048s are super cells
            string o = Play(run, true, "swipe left", "wait 3", "call EndingPopup.Close", "wait 5");
            string ending = After(o, "swipe left");
            Assert.Contains("+ shown Data_Manager/m_EndingPopUp", ending);
            Assert.Contains("~ Data_Manager/m_EndingPopUp/cellEli/m_CharacterNum: 4096", ending);
            // Until the ending is closed no result popup appears.
            Assert.DoesNotContain("result_popup", ending.Substring(0, ending.IndexOf("> call EndingPopup.Close")));
            Assert.Contains("+ shown Data_Manager/result_popup", o);
            Assert.Contains("~ Data_Manager/result_popup/m_Character/m_CharacterNum: 4096", o);
            // 40000 + 4096 = 44096; the tiles 2, 4, 8, 16 and 4096 add to 4126, or 4128 or 4130
            // with the new tile, doubled to 8256 or 8260, giving 52352 or 52356.
            Assert.Matches(@"result_popup/m_Label_Score: 5235[26]\n", o);      // 40000 + 4096, then each tile twice its number: the 4096 is no super cell
            Assert.False(File.Exists(SaveFile(run)));
        }

        [Fact]
        public void ASignedInPlayerMakingASuperCellUnlocksTheSuperCellAchievement()
        {
            // Swiping left merges the two 128s into one 256.
            var run = Saved("128 128 . ./. . . ./. . . ./. . . .");
            string prefs = Path.Combine(run.SaveDir, "playerprefs.json");
            File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"ints\":{", "\"ints\":{\"GetNum_Cell_256\":500,"));   // 256 is a super cell
            string o = Play(run, true, "call Button_Manager.ShowAchieveMent", "swipe left", "wait 1");
            Assert.Contains("[PlayGames] achievement YOUR_ACHIEVEMENT_ID_SUPERCELL_256 progress 100", o);
        }

        [Fact]
        public void LeavingSavesTheGameTheNextClassicStartResumesItAndRetryStartsAfresh()
        {
            var run = Player();
            // One scoring swipe on the full board of 2s, then leaving for the main menu, writes
            // the game save with 32 points.
            Play(run, true, "swipe left", "wait 1", "call Button_Manager.Button_MainMenu", "wait 5");
            var (board, score, _) = Saved(run);
            Assert.Equal(32, score);

            string o = Play(run, false, "screen", "pause");
            Assert.Contains("@## Load GameSceneData", o);
            Assert.Contains("~ Data_Manager/m_TopInfo_Classic/score: 32", o);
            // Screen positions print in another form than the board rows, so only the sorted
            // numbers are compared.
            Assert.Equal(board.Split('/', ' ').Where(c => c != ".").Select(int.Parse).OrderBy(n => n),
                Tiles(After(o, "screen")).Select(t => t.n).OrderBy(n => n));
            Assert.Contains("+ shown Button_Manager/m_PausePopup", After(o, "pause"));
            // Pausing leaves the save as it was.
            Assert.Equal((board, 32), (Saved(run).board, Saved(run).score));

            o = Play(run, false, "call Button_Manager.Button_Retry", "wait 5", "screen");
            Assert.Contains("GoogleAnalytics: screen classic", o);
            Assert.Equal(16, Tiles(After(o, "screen")).Count(t => t.n == 2));
            // Retry writes a fresh save at once: all 2s and score 0.
            Assert.Equal(("2 2 2 2/2 2 2 2/2 2 2 2/2 2 2 2", 0), (Saved(run).board, Saved(run).score));
        }

        [Fact]
        public void PauseMenuTogglesForMusicSoundAndNotificationsPersistAcrossARestart()
        {
            var run = Player();
            // Calls run.Play directly so that a screen is taken on the main menu, before the
            // reward and classic.
            string o = run.Play("wait 5", "screen", "call DailyRewardPopup.GetButton", "wait 1", Classic, "wait 3", "screen", "key escape",
                "call Button_Manager.Button_BGM", "screen", "call Button_Manager.Button_SFX", "call Button_Manager.Button_Notification");
            Assert.Contains("playing Sound_Manager/m_MainBGM", o);
            Assert.Contains("playing Sound_Manager/child0: SetA0", o);
            Assert.Contains("+ shown Button_Manager/m_PausePopup", After(o, "key escape"));
            // After finds the last screen, taken once music was turned off, so nothing may be
            // listed as playing.
            Assert.DoesNotContain("playing", After(o, "screen"));                 // music off silences the beat loops
            Assert.Contains("LocalNotification: cancel #0", After(o, "call Button_Manager.Button_Notification"));

            // A restart without claiming the reward; the toggles saved as 0 keep everything
            // silent.
            o = run.Play("wait 5", "screen", Classic, "wait 3", "screen");
            Assert.DoesNotContain("playing", o);
            Assert.Equal((0, 0, 0), (Pref(run, "BGM_STATE"), Pref(run, "SFX_STATE"), Pref(run, "NOTIFICATION_STATE")));
        }

        // ---- the rules these rest on ----

        [Fact]
        public void EachPairMergesOnceTowardTheSwipeAndScoresItsNewNumber()
        {
            // Row by row: 2 2 4 4 gives 4 8; 2 2 2 2 gives 4 4, not 8; 4 . . 4 closes the gap and
            // gives 8; 8 8 8 merges the leftmost pair into 16 and leaves an 8.
            var run = Saved("2 2 4 4/2 2 2 2/4 . . 4/8 8 8 .");
            string o = Play(run, true, "swipe left", "wait 1");
            // Points are the new numbers: 4 + 8 + 4 + 4 + 8 + 16 = 44.
            Assert.Contains("~ Data_Manager/m_TopInfo_Classic/m_ScoreAddAnimation: + 44", o);
            var (board, score, _) = Saved(run);
            AssertOneNewTile("4 8 . ./4 4 . ./8 . . ./16 8 . .", board);
            Assert.Equal(44, score);
        }

        [Fact]
        public void MergingTwoMovesInARowAddsACombo()
        {
            var run = Saved("2 2 2 2/. . . ./. . . ./. . . .");
            string o = Play(run, true, "swipe left", "swipe right", "wait 1");
            Assert.Contains("m_ScoreAddAnimation: + 8", After(o, "swipe left"));
            Assert.DoesNotContain("Combo", After(o, "swipe left").Split("> swipe right")[0]);
            Assert.Contains("m_ScoreAddAnimation: + 28", After(o, "swipe right"));   // 8 merged + 2 x 10
            Assert.Contains("tmpComponent: 2 Combo", After(o, "swipe right"));
            // 8 from the first swipe plus 28 from the second.
            Assert.Equal(36, Saved(run).score);
        }

        [Fact]
        public void ASwipeThatMovesNothingChangesNothingAndSpawnsNothing()
        {
            var run = Saved("2 . . ./4 . . ./8 . . ./16 . . .", 50);
            string o = Play(run, true, "swipe left", "swipe right", "wait 1");
            // The output between the two swipes: the blocked left swipe prints no panel or score
            // change.
            string none = After(o, "swipe left").Split("> swipe right")[0];
            Assert.DoesNotContain("Panel_root", none);
            Assert.DoesNotContain("m_ScoreAdd", none);
            var (board, score, _) = Saved(run);
            // The right swipe carries each tile to the last column without merging, so only the
            // one new tile appears and the score stays 50.
            AssertOneNewTile(". . . 2/. . . 4/. . . 8/. . . 16", board);
            Assert.Equal(50, score);
        }

        [Theory]
        [InlineData(2, 5)]
        public void AContinueWithCoinsTakesItsPriceAndRemovesMoreOfTheSmallestTilesEachTime(int continues, int removed)
        {
            // Five 2s, no 4s, the rest 8 or more: the new tile is a 2 or the only 4.
            var run = Saved("2 8 2 8/8 2 8 2/16 8 2 16/32 64 128 .", 100, continues);
            // Swiping right slides the bottom row to . 32 64 128, and the new tile fills the gap;
            // no merge remains, so the chance popup opens.
            string o = Play(run, true, "swipe right", "wait 2", "call Button_Manager.GameOver_Continue2 chance_popup false", "wait 1");
            string paid = After(o, "call Button_Manager.GameOver_Continue2");
            Assert.Contains("- hidden Data_Manager/chance_popup", paid);
            Assert.Equal(Coins(o.Substring(0, o.IndexOf("> swipe right"))) - 100, Coins(paid));   // GOLD_CONTINUE
            var (board, score, count) = Saved(run);
            var left = board.Split('/', ' ').Where(c => c != ".").Select(int.Parse).ToList();
            // All 16 cells are full and five of the smallest go, leaving 11: the five 2s go, so a
            // new 2 leaves one 2 behind, and a new 4 stays.
            Assert.Equal(16 - removed, left.Count);
            // The five 8s, two 16s and 32, 64 and 128 all stay.
            Assert.Equal(10, left.Count(n => n >= 8));
            // The paid continue keeps the score and raises the saved count from 2 to 3.
            Assert.Equal((100, continues + 1), (score, count));
        }
    }
}
