using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Stage mode: the stage list, playing and clearing each mission type with its obstacles, failing, items, the item store and the stage tutorial.</summary>
    public class StageTests
    {
        const string Skip = "call TutorialSkipButton.OnSkip";
        const string Clear = "+ shown Data_Manager/clear_popup";
        const string Cell = "MainSceneScript/stageContents/scroller/Container/Cell ";
        static readonly string[] OutOfMoves = { "swipe up", "swipe down", "swipe up", "swipe down", "swipe up", "swipe down", "wait 2" };

        /// <summary>From the program's start; the first run of a day claims the login reward that covers the stage list.</summary>
        static string Play(HostRun run, bool firstToday, params string[] commands) =>
            run.Play(new[] { "wait 5" }.Concat(firstToday ? new[] { "call DailyRewardPopup.GetButton", "wait 1" } : new string[0]).Concat(commands).ToArray());

        /// <summary>Starts stage n (1-based) as its button does; stage 1 opens with its tutorial, which is skipped.</summary>
        static string[] Stage(int n, params string[] then) =>
            new[] { $"call MainSceneScript.OnStagePlay {n - 1}", "wait 2" }.Concat(n == 1 ? new[] { Skip } : new string[0]).Concat(then).ToArray();

        /// <summary>The text of the last change reported for a path ending in <paramref name="path"/>.</summary>
        static string Last(string output, string path) => Regex.Matches(output, @"~ \S*" + Regex.Escape(path) + ": (.*)").Last().Groups[1].Value;

        /// <summary>What the screen showed at the k-th `screen` command (1-based).</summary>
        static string Screen(string output, int k) => output.Split("> screen\n")[k].Split("\n> ")[0];

        /// <summary>The stage list cell of stage n (1-based): 4 to a row.</summary>
        static string ListCell(int n) => $"{Cell}{(n - 1) / 4 * 4} to {(n - 1) / 4 * 4 + 3}/rowCellViews{(n - 1) % 4}/";

        /// <summary>The values of the tiles on the board.</summary>
        static int[] Tiles(string screen) => Regex.Matches(screen, @"Panel_root/[^/\n]+/m_BlockNumText \([^)]*\): (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();

        [Fact]
        public void StageListStartsStageOneAndAClearGivesStarsCoinsAndOpensTheNextStage()
        {
            var run = new HostRun();
            string o = Play(run, true, "screen", "click Cell 0 to 3/rowCellViews1", "click Cell 0 to 3/rowCellViews0", "wait 2", Skip, "swipe left", "swipe left", "wait 12", "screen", "call ResultStagePopup.GotoNext", "wait 3");
            string list = Screen(o, 1);
            for (int n = 1; n <= 8; n++) Assert.Matches(Regex.Escape(ListCell(n) + "stageNum") + @" \([^)]*\): " + n + "\n", list);
            Assert.Contains(ListCell(1) + "icon: btnNormalCurrent", list);
            Assert.Contains(ListCell(2) + "icon: btnLock", list);
            Assert.Contains(ListCell(1) + "starView: stars3", list);             // no stars yet

            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/stageText: 1", o);     // the locked stage 2 took no click
            Assert.Contains("missionItemPrefab(Clone)/targetCount: X 3", o);    // three 8s to make
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/moveCount: 15", o);
            Assert.Contains("GameClear", o);
            string result = Screen(o, 2);
            Assert.Matches(@"clear_popup/m_stage \(.*\): Stage 1\n", result);
            Assert.Matches(@"clear_popup/m_gold \(.*\): 10\n", result);           // the first clear's coins
            Assert.Matches(@"clear_popup/m_totalstar \(.*\): x 3\n", result);
            Assert.Contains("GoogleAnalytics: event Stage_00001 / Star / StarCount / 3", o);
            Assert.Contains("Data_Manager/m_AddCoinText (0,0): + 10", result);
            int coins = int.Parse(Last(o, "Data_Manager/m_Label_MainCoin"));
            Assert.Equal("2", Last(o, "m_TopInfo_Stage/stageText"));              // Next plays stage 2

            string again = Play(run, false, "screen");
            list = Screen(again, 1);
            Assert.Contains(ListCell(1) + "starView: stars2", list);             // three stars, saved
            Assert.Contains(ListCell(1) + "icon: btnNormal\n", list);
            Assert.Contains(ListCell(2) + "icon: btnNormalCurrent", list);       // opened
            Assert.Contains(ListCell(3) + "icon: btnLock", list);
            Assert.Matches(@"tempRandomboxInfo/starCount \(.*\): 3/20", list);
            Assert.Contains("Data_Manager/m_Label_MainCoin (0,0): " + coins, list);
        }

        [Fact]
        public void RunningOutOfMovesOffersAContinueThenStageFailedAndThreeFailuresLowerTheLevel()
        {
            var run = new HostRun();
            string o = Play(run, true, Stage(4, OutOfMoves.Concat(new[] { "screen", "click btnContinue", "wait 3", "screen", "call Button_Manager.Button_RetryAndAdView", "wait 3" })
                .Concat(OutOfMoves).Concat(new[] { "call Button_Manager.GameOver_GiveUp2 chance_popup", "wait 1", "call Button_Manager.Button_RetryAndAdView", "wait 3" })
                .Concat(OutOfMoves).Concat(new[] { "call Button_Manager.GameOver_GiveUp2 chance_popup", "wait 1", "call Button_Manager.Button_MainMenuAndAdView", "wait 3", "screen" }).ToArray()));
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/moveCount: 6", o);
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/moveCount: 1", o);
            Assert.Matches(@"chance_popup/failText \(.*\): Out of moves!", Screen(o, 1));
            Assert.Contains("m_TopInfo_Stage/moveCount (0,0): 5", Screen(o, 2));    // the continue's five moves
            Assert.DoesNotContain("popup Data_Manager/chance_popup", Screen(o, 2));
            Assert.Contains("+ shown Button_Manager/m_StageFailed", o.Split("> call Button_Manager.GameOver_GiveUp2")[1]);
            Assert.Contains("m_debugLevel: 난이도 : HARD , 실패 : 1", o);          // a continued game over counts too
            Assert.Contains("m_debugLevel: 난이도 : HARD , 실패 : 2", o);
            Assert.Contains(ListCell(1) + "stageNum", Screen(o, 3));              // Main: the stage list

            string again = Play(run, false, Stage(4, "swipe up"));
            Assert.Contains("m_debugLevel: 난이도 : NORMAL , 실패 : 3", again);      // saved; 3 failures: the easier level
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/moveCount: 10", again);
            Assert.Equal("9", Last(again, "m_TopInfo_Stage/moveCount"));           // the game counts from the same limit
        }

        [Fact]
        public void TheStageTutorialStartsAfterTheMissionIntroHoldsTheBoardAndSkipClosesIt()
        {
            string o = Play(new HostRun(), true, "call MainSceneScript.OnStagePlay 0", "wait 2", "swipe left", Skip, "swipe left",
                "call Button_Manager.OnMissionButton", "wait 1", "call MissionStagePopup.Close", "wait 2");
            Assert.Contains("tutorial prefabName:Tutorial/Tutorial_Stage1", o);   // asked for when the mission intro closes
            Assert.Contains("+ shown Data_Manager/TutorialRoot/Tutorial_Stage1(Clone)", o);
            Assert.Contains("GoogleAnalytics: event Stage_00001 / Tutorial1", o);
            string[] steps = o.Split("\n> ");
            Assert.DoesNotContain("moveCount: 14", steps.First(s => s.StartsWith("swipe left")));
            Assert.Contains("- hidden Data_Manager/TutorialRoot/Tutorial_Stage1(Clone)", steps.First(s => s.StartsWith(Skip)));
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/moveCount: 14", steps.Last(s => s.StartsWith("swipe left")));
            Assert.Single(Regex.Matches(steps.First(s => s.StartsWith("call Button_Manager.OnMissionButton")), "m_MissionStage_Obj/missionItemRoot/.*targetCount: X 3"));
            Assert.Contains("- hidden Button_Manager/m_MissionStage_Obj", steps.First(s => s.StartsWith("call MissionStagePopup.Close"))); // reopened: each goal once, and it closes
        }

        [Fact]
        public void ItemsDeleteHammerShuffleAndAddMovesInAStageAndInClassic()
        {
            string o = Play(new HostRun(), true, Stage(2, "screen", "call Button_Manager.Item_Genarate_2", "wait 1", "screen", "call Button_Manager.Item_Genarate_4", "wait 1", "screen",
                "call Button_Manager.Item_Hammer", "click m_BlockPanel_Prefab(Clone)#14", "wait 1", "screen",   // cell (3,1): an 8
                "call Button_Manager.Item_Shuffle", "wait 1", "screen", "call Button_Manager.Item_AddMove", "wait 1",
                "call Button_Manager.Button_MainMenuAndAdView", "wait 3", "call MainSceneScript.OnClassic", "wait 3",
                "call Button_Manager.Item_Shuffle", "wait 1", "call Button_Manager.Item_AddMove", "wait 1"));
            Assert.Equal(new[] { 2, 2, 4, 4, 8, 8 }, Tiles(Screen(o, 1)).OrderBy(v => v));
            Assert.Equal(new[] { 4, 4, 8, 8 }, Tiles(Screen(o, 2)).OrderBy(v => v));   // the 2s are gone
            Assert.Equal(new[] { 8, 8 }, Tiles(Screen(o, 3)));                         // then the 4s
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/m_Item_2Txt: 2", o);
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/m_Item_4Txt: 2", o);
            Assert.Contains("+ shown Button_Manager/m_ItemUsePopup", o);
            Assert.Contains("- hidden Button_Manager/m_ItemUsePopup", o);
            Assert.Equal(new[] { 8 }, Tiles(Screen(o, 4)));                            // the hammered cell's 8
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/m_Item_HammerTxt: 2", o);
            Assert.Equal(new[] { 8 }, Tiles(Screen(o, 5)));                            // shuffled, none lost
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/m_Item_shuffleTxt: 2", o);
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/moveCount: 25", o);        // 20 + 5
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/m_Item_AddMoveTxt: 2", o);
            Assert.Contains("~ Data_Manager/m_TopInfo_Classic/m_Item_shuffleTxt: 1", o); // the same stock, in classic
            Assert.Contains("~ Data_Manager/m_TopInfo_Classic/m_Item_AddMoveTxt: 1", o);
        }

        [Fact]
        public void WithNoItemLeftTheItemStoreSellsFourForCoinsKeepsThemAndShortOfCoinsOpensTheCoinStore()
        {
            var run = new HostRun();
            string o = Play(run, true, Stage(1, "call Button_Manager.Item_Shuffle", "wait 1", "call Button_Manager.Item_Shuffle", "wait 1", "call Button_Manager.Item_Shuffle", "wait 1",
                "call Button_Manager.Item_Shuffle", "wait 1", "click buyButton", "wait 1"));
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/m_Item_shuffleTxt: +", o);
            Assert.Contains("+ shown Data_Manager/item_buy_popup", o);
            Assert.Contains("~ Data_Manager/item_buy_popup/buyPrice: 100", o);
            Assert.Equal("4", Last(o, "m_TopInfo_Stage/m_Item_shuffleTxt"));
            int coins = int.Parse(Last(o, "Data_Manager/m_Label_MainCoin"));

            // Next time the four bought are still there; add-moves are bought until the coins run short.
            int buys = coins / 150;
            string next = Play(run, false, Stage(1, new[] { "screen", "call Button_Manager.Item_AddMove", "call Button_Manager.Item_AddMove", "call Button_Manager.Item_AddMove", "call Button_Manager.Item_AddMove", "wait 1" }
                .Concat(Enumerable.Repeat("click buyButton", buys + 1)).Concat(new[] { "wait 1" }).ToArray()));
            Assert.Contains("m_TopInfo_Stage/m_Item_shuffleTxt (0,0): 4", Screen(next, 1));
            Assert.Contains("~ Data_Manager/item_buy_popup/buyPrice: 150", next);  // the add-moves price
            Assert.Equal((4 * buys).ToString(), Last(next, "m_TopInfo_Stage/m_Item_AddMoveTxt"));
            Assert.Equal((coins - 150 * buys).ToString(), Last(next, "Data_Manager/m_Label_MainCoin"));
            Assert.Contains("+ shown Data_Manager/m_StorePopup", next.Split("> click buyButton").Last());
        }

        /// <param name="before">What the screen shows before the last move (the goal not met yet).</param>
        /// <param name="rule">A change the last move must report.</param>
        [Theory]
        [InlineData(2, "down", 3, "", "")]                                     // Flag: an 8 and a 16 onto their flags, past stones
        [InlineData(3, "left", 1, "", "")]                                     // Fruit in its one move, wood: below the clear score, one star
        [InlineData(4, "left", 2, "", "")]                                     // Tile: walls make the merges land on the floors
        [InlineData(5, "left", 3, "", "")]                                     // Bush: a two-hit and a one-hit bush, a leafed tile
        [InlineData(6, "left", 3, "", "m_ScoreAddAnimation: + 640")]          // Score: the bomb takes itself and the vined 4, for no points
        [InlineData(7, "left", 3, "", "m_ScoreAddAnimation: + 36")]           // Basic 32; the reverse block halves 8+8 to 4 (4 points)
        [InlineData(8, "down,down", 3, @"targetCount \(.*\): X 1", "")]      // Tile 5x5: the two-layer floor needs a second merge
        public void EachMissionTypeClearsWhenItsGoalIsMetAndTheListShowsTheStars(int stage, string swipes, int stars, string before, string rule)
        {
            string[] moves = swipes.Split(',').Select(s => "swipe " + s).ToArray();
            string o = Play(new HostRun(), true, Stage(stage, moves.SkipLast(1).Concat(new[] { "screen", moves.Last(), "wait 12", "screen", "call ResultStagePopup.GotoMain", "wait 3", "screen" }).ToArray()));
            Assert.DoesNotContain("clear_popup", Screen(o, 1));
            Assert.Matches(before, Screen(o, 1));
            if (rule != "") Assert.Contains("~ Data_Manager/m_TopInfo_Stage/" + rule, o.Split("> " + moves.Last()).Last());
            Assert.Contains(Clear, o);
            Assert.Contains($"GoogleAnalytics: event Stage_{stage:D5} / Star / StarCount / {stars}", o);
            Assert.Matches($@"clear_popup/m_totalstar \(.*\): x {stars}\n", Screen(o, 2));
            Assert.DoesNotContain("targetCount", Screen(o, 2));                  // every goal ticked
            Assert.Contains(ListCell(stage) + "starView: stars" + (stars - 1), Screen(o, 3));
        }

        /// <summary>The tiles on the board: position and value.</summary>
        static (double x, double y, int v)[] Board(string screen) => Regex.Matches(screen, @"Panel_root/[^/\n]+/m_BlockNumText \((-?[\d.]+),(-?[\d.]+)\): (\d+)")
            .Select(m => (double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), int.Parse(m.Groups[3].Value))).ToArray();

        [Fact]
        public void AStoneHoldsTheBlockAboveItAndWoodSlidesAheadOfTheBlocks()
        {
            string o = Play(new HostRun(), true, Stage(2, "screen", "swipe down", "screen"));
            var before = Board(Screen(o, 1));
            var held = before.Single(t => t.v == 2 && t.y == before.Max(b => b.y));    // the 2 on the stone
            Assert.Contains(held, Board(Screen(o, 2)));                               // still there after a swipe down

            o = Play(new HostRun(), true, Stage(3, "screen", "swipe left", "screen"));
            before = Board(Screen(o, 1));
            double[] columns = before.Select(t => t.x).Distinct().OrderBy(x => x).ToArray();
            var slid = before.Single(t => t.v == 2 && t.x == columns[3]);              // row 2: wood, gap, 2
            Assert.Contains((columns[1], slid.y, 2), Board(Screen(o, 2)));             // stops behind the wood, now in the first column
        }

        [Fact]
        public void TheWalledTimeBombEndsTheStageAndAContinueGivesItThreeTurns()
        {
            string[] fiveMoves = { "swipe down", "swipe up", "swipe down", "swipe up", "swipe down", "wait 2" };
            string o = Play(new HostRun(), true, Stage(7, fiveMoves.Concat(new[] { "screen", "click btnContinue", "wait 3", "swipe up", "swipe down", "screen", "swipe up", "wait 2", "screen" }).ToArray()));
            Assert.Matches(@"~ [^\n]*/timeBombCountTxt: 5\n", o);
            Assert.Matches(@"~ [^\n]*/timeBombCountTxt: 1\n", o);
            Assert.Matches(@"chance_popup/failText \(.*\): The time bomb went off!", Screen(o, 1));
            Assert.Matches(@"~ [^\n]*/timeBombCountTxt: 3\n", o.Split("> click btnContinue")[1]);
            Assert.DoesNotContain("popup Data_Manager/chance_popup", Screen(o, 2));  // two turns after the continue: still on
            Assert.Matches(@"chance_popup/failText \(.*\): The time bomb went off!", Screen(o, 3)); // the third ends it again
        }
    }
}
