/*
 * Tests the reward features by playing the host and by reading or editing its save files between
 * runs. gb.bin holds the binary-serialized PlayerData, playerprefs.json holds ints, floats and
 * strings, and MS.bin holds the daily missions as XML. Player() makes the common starting point: a
 * player whose first run claimed the day 1 login reward. A test then edits state with Player(run,
 * edit), Prefs or Missions, plays again, and checks the host's printed lines and the saved state.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Daily missions, daily login reward, star box, gift popup, music collection, My BGM and album select.</summary>
    public class RewardsTests
    {
        /// <summary>
        /// Start waits before the first command; ClaimDaily presses the daily reward's get button.
        /// </summary>
        const string Start = "wait 5", ClaimDaily = "call DailyRewardPopup.GetButton";

        // ---- the save folder, as a test moves dates and sets up a player between two runs ----

#pragma warning disable SYSLIB0011
        static PlayerData Player(HostRun run, Action<PlayerData> edit = null)
        {
            // BinaryFormatter throws on current .NET unless this switch is on. It is set on every
            // call, before any read or write.
            AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
            // gb.bin exists only after a run has saved the player, so this is used only after at
            // least one Play.
            string path = Path.Combine(run.SaveDir, "gb.bin");
            var bf = new BinaryFormatter();
            PlayerData d;
            using (var f = File.OpenRead(path)) d = (PlayerData)bf.Deserialize(f);
            // With an edit, the whole changed object is written back over the file. Each call
            // reads the file anew, so objects returned by earlier calls are not updated.
            if (edit != null) { edit(d); using var f = File.Create(path); bf.Serialize(f, d); }
            return d;
        }
#pragma warning restore SYSLIB0011

        static JsonNode Prefs(HostRun run, Action<JsonNode> edit = null)
        {
            string path = Path.Combine(run.SaveDir, "playerprefs.json");
            // A missing file yields an empty object with the three sections, so prefs can be set
            // before the first run of a new HostRun.
            var j = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : JsonNode.Parse("{\"ints\":{},\"floats\":{},\"strings\":{}}");
            // A new HostRun's save folder may not exist yet, so the directory is created before
            // writing.
            if (edit != null) { edit(j); Directory.CreateDirectory(run.SaveDir); File.WriteAllText(path, j.ToJsonString()); }
            return j;
        }

        /// <summary>A player who has played classic once (so no tutorial shows) and claimed today's login reward.</summary>
        static HostRun Player()
        {
            // The run claims day 1, so every test built on this starts with 320 gold, 20 of it
            // from that claim.
            var run = new HostRun();
            Prefs(run, j => j["ints"]["ClassicPlayTime"] = 1);
            run.Play(Start, ClaimDaily);
            return run;
        }

        static string MissionFile(HostRun run) => run.SaveDir + "\\MS.bin"; // the game appends "\MS.bin" to the save folder

        /// <summary>Sets the saved daily missions (progress, target, reward, cleared) in MS.bin.</summary>
        static void Missions(HostRun run, params (int progress, int target, int reward, int cleared)[] ms)
        {
            // Each MissionDataFile element is matched lazily across lines. Tuple i rewrites the
            // four fields of element i, and elements past the last tuple stay as saved. The file
            // must hold at least as many elements as there are tuples.
            string xml = File.ReadAllText(MissionFile(run));
            var items = Regex.Matches(xml, "<MissionDataFile>.*?</MissionDataFile>", RegexOptions.Singleline).Select(m => m.Value).ToList();
            for (int i = 0; i < ms.Length; i++)
            {
                string s = items[i];
                s = Set(s, "MissionProgress", ms[i].progress); s = Set(s, "MissionTarget", ms[i].target);
                s = Set(s, "RewardCoin", ms[i].reward); s = Set(s, "isCleared", ms[i].cleared);
                xml = xml.Replace(items[i], s);
            }
            File.WriteAllText(MissionFile(run), xml);
        }
        /// <summary>
        /// Replaces the digits of every such tag in the text with v.
        /// </summary>
        static string Set(string xml, string tag, int v) => Regex.Replace(xml, $"<{tag}>\\d+</{tag}>", $"<{tag}>{v}</{tag}>");

        /// <summary>
        /// Each round is left, down, right, down, so Swipes(3) gives 12 swipes.
        /// </summary>
        static string[] Swipes(int rounds) => Enumerable.Repeat(new[] { "swipe left", "swipe down", "swipe right", "swipe down" }, rounds).SelectMany(x => x).ToArray();
        /// <summary>
        /// Flattens string arrays into the list and keeps single strings, so Cmd(Start, "a",
        /// Swipes(1)) gives 6 commands. Any other argument type fails the cast.
        /// </summary>
        static string[] Cmd(params object[] parts) => parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
        /// <summary>
        /// Gold is the main coin label as a screen line prints it; Popup is the path prefix of the
        /// mission popup's parts.
        /// </summary>
        const string Gold = "Data_Manager/m_Label_MainCoin (0,0): ", Popup = "Button_Manager/m_Mission_Obj/";

        // ---- job 7: daily missions ----

        [Fact]
        public void DailyMissionsCountMergesAndScorePayClaimsAndAllClearKeepAcrossARestartAndRollOverNextDay()
        {
            // Mission 0 needs one 4 block, mission 1 one 4096 block, and mission 2 a score of 8.
            // Three rounds of swipes in a classic game clear missions 0 and 2, so claiming 1, 0
            // and 2 pays 10 and 30.
            var run = Player();
            // a 4-block mission, one that needs a 4096 and a score mission of 8 points
            Missions(run, (1, 4, 10, 0), (1, 4096, 20, 0), (0, 8, 30, 0));
            string play = run.Play(Cmd(Start, "call MainSceneScript.OnClassic", "wait 4", Swipes(3),
                "call Button_Manager.OnMissionButton", "wait 1", "screen", "click m_MissionButton1", "click m_MissionButton0", "click m_MissionButton2", "wait 2", "screen"));
            Assert.Contains(Popup + "m_MissionProgressDesc0 (0,0): Make a 4 block 1 times", play);
            Assert.Contains(Popup + "m_MissionProgress0 (0,0): <color=#f9e159>1</color> / <color=#f9e159>1</color>", play);
            Assert.Contains(Popup + "m_MissionProgress1 (0,0): 0 / <color=#f9e159>1</color>", play);
            Assert.Contains(Popup + "m_MissionAchieveDesc2 (0,0): Score 8 points in one game", play);
            Assert.Contains(Popup + "m_TotalMissionProgressWindow/txt2 (0,0): 2 / <color=#f9e159>3</color>", play);
            Assert.Contains(Gold + "360", play);                                     // 320 + 10 + 30: the uncleared one pays nothing
            string saved = File.ReadAllText(MissionFile(run));
            // Claims are saved per mission in MS.bin: missions 0 and 2 are rewarded, mission 1 is
            // not.
            Assert.Equal(new[] { "1", "0", "1" }, Regex.Matches(saved, "<isRewarded>(\\d)</isRewarded>").Select(m => m.Groups[1].Value));

            // the 4096 is made later: after a restart the claimed missions are still claimed, the last one pays, then the all-clear
            Missions(run, (1, 4, 10, 1), (1, 4096, 20, 1), (0, 8, 30, 1));
            // All three missions are now cleared and counted, so claiming mission 1 and the
            // all-clear both pay.
            File.WriteAllText(MissionFile(run), Set(File.ReadAllText(MissionFile(run)), "ClearMissionCount", 3));
            string claim = run.Play(Start, "call Button_Manager.OnMissionButton", "wait 1", "click m_MissionButton1", "click m_MissionAllClear", "wait 2", "screen",
                "call MissionPopup.Close", "wait 1", "call Button_Manager.OnMissionButton", "wait 1", "screen");
            Assert.Contains(Gold + "480", claim);                                    // + 20 + DAILY_MISSION_REWARD 100
            Assert.Contains("+ shown Button_Manager/m_Mission_Obj/m_MissionAllComplete", claim);
            Assert.DoesNotContain("Make a 4 block", claim.Substring(claim.LastIndexOf("> screen")));   // closing after the all-clear rolls a new set
            Assert.Contains(Popup + "m_MissionProgress0 (0,0): 0 / ", claim);

            // the next day a new set replaces the saved one
            Missions(run, (1, 4, 10, 1), (1, 4096, 20, 1), (0, 8, 30, 1));
            // The saved date is DateTime.ToBinary written as a string. Yesterday's value makes the
            // next open roll a new set and store today's date.
            Prefs(run, j => j["strings"]["Mission_Date"] = DateTime.Today.AddDays(-1).ToBinary().ToString());
            string next = run.Play(Start, "call Button_Manager.OnMissionButton", "wait 1", "screen");
            Assert.DoesNotContain("Make a 4 block", next);
            Assert.Contains(Popup + "m_MissionProgress0 (0,0): 0 / ", next);
            Assert.Equal(DateTime.Today.ToBinary().ToString(), (string)Prefs(run)["strings"]["Mission_Date"]);
        }

        // ---- job 8: daily login reward ----

        [Fact]
        public void DailyRewardOpensOncePerDayPaysTheDaysGoldAndAdvancesTheStreak()
        {
            var run = new HostRun();
            // A new player's first run: the login window shows day 1 with 20 gold, hides after the
            // claim, and leaves 320 gold.
            string first = run.Play(Start, "screen", ClaimDaily, "wait 2", "screen");
            Assert.Contains("popup Data_Manager/m_DailyRewardWindow", first);
            Assert.Contains("Data_Manager/m_DailyRewardWindow/bonusType0/today (0,0): Day 1", first);
            Assert.Contains("Data_Manager/m_DailyRewardWindow/bonusType0/todayGold (0,0): 20", first);
            Assert.Contains("- hidden Data_Manager/m_DailyRewardWindow", first);
            Assert.Contains(Gold + "320", first);

            // A second run on the same day opens no window and changes nothing: streak 1, today's
            // date, 320 gold.
            string sameDay = run.Play(Start, "screen");
            Assert.DoesNotContain("m_DailyRewardWindow", sameDay);
            // Each Player(run) call deserializes gb.bin again.
            Assert.Equal((1, DateTime.Today.ToBinary(), 320), (Player(run).dailyRewardTime, Player(run).lastDailyRewardDate, Player(run).coin));
        }

        /// <summary>
        /// Player() has already claimed today, so each row overwrites the streak and the last claim
        /// date before the run. Row 1: streak 3, claimed yesterday, shows day 4 paying 50. Row 2:
        /// claimed two days ago, resets to day 1 and 20. Row 3: streak 6 pays the day-7 150 and
        /// resets the streak to 0.
        /// </summary>
        [Theory]
        [InlineData(1, 3, "bonusType0/today (0,0): Day 4", 50, 4)]   // claimed yesterday: the streak goes on
        [InlineData(2, 3, "bonusType0/today (0,0): Day 1", 20, 1)]   // a day missed: back to day 1
        [InlineData(1, 6, "bonusType2/day7Gold (0,0): 150", 150, 0)] // day 7 pays the big reward, then the streak starts over
        public void DailyRewardStreakFollowsTheLastClaimDate(int daysAgo, int streak, string shown, int gold, int streakAfter)
        {
            var run = Player();
            Player(run, p => { p.dailyRewardTime = streak; p.lastDailyRewardDate = DateTime.Today.AddDays(-daysAgo).ToBinary(); });
            string output = run.Play(Start, "screen", ClaimDaily, "wait 2");
            Assert.Contains("Data_Manager/m_DailyRewardWindow/" + shown, output);
            var p = Player(run);
            // The claim adds the day's gold to 320 and stores today's date.
            Assert.Equal((320 + gold, streakAfter, DateTime.Today.ToBinary()), (p.coin, p.dailyRewardTime, p.lastDailyRewardDate));
        }

        // ---- job 9: star box and random box ----

        const string Box = "Button_Manager/m_RandomGiftPopup";

        [Fact]
        public void StarBoxOpensWithTwentyStarsDrawsFreeAndVideoPrizesSendsNonVipToTheStoreAndSavesThePrizes()
        {
            // 45 stars make two boxes, and opening one spends 20. The free and video prizes are
            // drawn and saved. For this non-VIP player, the VIP prize opens the VIP popup and then
            // the store, and escape closes the store left open behind the closed box.
            var run = Player();
            Player(run, p => p.totalStar = 45);
            var before = Player(run);
            string output = run.Play(Start, "screen", "call RandomBoxInfo.RewardOpen", "wait 1",
                "call RandomBoxPopup.ShowFreeGift", "wait 1", "screen", "call RandomBoxGetPopup.Close", "wait 1",
                "call RandomBoxPopup.ShowAdGift", "wait 1", "call RandomBoxGetPopup.Close", "wait 1",
                "call RandomBoxPopup.ShowVipGift", "wait 1", "call RandomBoxVipPopup.Close", "wait 1", "call RandomBoxPopup.Close", "wait 1", "key escape", "wait 1");
            // The stars shown are total minus used, over 20; 45 / 20 gives 2 whole boxes.
            Assert.Contains("Data_Manager/tempRandomboxInfo/starCount (0,0): 45/20", output);
            Assert.Contains("Data_Manager/tempRandomboxInfo/boxCount (0,0): 2", output);
            Assert.Contains("+ shown " + Box, output);
            Assert.Contains("popup " + Box + "/randomboxGetPopup", output);
            Assert.Contains("[Ads] rewarded video shown", output);
            Assert.Contains("+ shown " + Box + "/randomboxVipPopup", output);
            Assert.Contains("+ shown Data_Manager/m_StorePopup", output);
            Assert.Contains("- hidden " + Box, output);
            Assert.Contains("- hidden Data_Manager/m_StorePopup", output.Split("> key escape")[1]);   // the store, still open over the closed box
            // One box costs 20 stars, so the 45 drop to 25.
            Assert.Contains("~ Data_Manager/tempRandomboxInfo/starCount: 25/20", output);
            var after = Player(run);
            Assert.Equal(20, after.usedStar);
            // Worth sums gold, item counts and extra item values, so any saved prize of these
            // kinds raises it.
            int Worth(PlayerData p) => p.coin + p.itemCount.Sum() + p.extraList.Sum(e => e.value);
            // Greater than before + 1 means a rise of at least 2 in total.
            Assert.True(Worth(after) > Worth(before) + 1, "two prizes were saved");   // free and video chest
            // vip stays -1: no VIP prize was granted.
            Assert.Equal(-1, after.GetExtraItem("vip"));
        }

        [Fact]
        public void StarsFromAStageClearFillTheGaugeAndTheClearPopupOpensTheBox()
        {
            // 18 stars before; clearing stage 1 with 3 stars makes 21, one box's worth. The clear
            // popup opens that box and spends it, leaving 1/20 on both the popup and the main
            // gauge.
            var run = Player();
            Player(run, p => p.totalStar = 18);
            string output = run.Play(Cmd(Start, "screen", "call MainSceneScript.OnStagePlay 0", "wait 4", "key escape", "wait 2",
                Enumerable.Repeat(new[] { "swipe left", "swipe down" }, 7).SelectMany(x => x).ToArray(), "wait 8",
                "call ResultStagePopup.OpenRandomBox", "wait 1", "call RandomBoxPopup.ShowFreeGift", "wait 1", "call RandomBoxGetPopup.Close", "wait 1", "call RandomBoxPopup.Close", "wait 1"));
            Assert.Contains("Data_Manager/tempRandomboxInfo/starCount (0,0): 18/20", output);
            Assert.Contains("~ Data_Manager/clear_popup/randomBoxStarCount: 21/20", output);    // stage 1 cleared with 3 stars
            Assert.Contains("+ shown " + Box, output);
            Assert.Contains("+ shown " + Box + "/randomboxGetPopup", output);
            Assert.Contains("~ Data_Manager/clear_popup/randomBoxStarCount: 1/20", output);
            Assert.Contains("~ Data_Manager/tempRandomboxInfo/starCount: 1/20", output);
            Assert.Equal((21, 20), (Player(run).totalStar, Player(run).usedStar));
        }

        [Fact]
        public void AnItemPrizeCollectedAfterAStageClearShowsInTheStageItemCount()
        {
            // 40 stars plus the stage clear's 3 make two boxes. Each box sequence opens the result
            // popup's box and draws the free and video prizes, and the sequence runs twice.
            var run = Player();
            Player(run, p => p.totalStar = 40);
            var box = new[] { "call ResultStagePopup.OpenRandomBox", "wait 1", "call RandomBoxPopup.ShowFreeGift", "wait 1", "call RandomBoxGetPopup.Close", "wait 1",
                "call RandomBoxPopup.ShowAdGift", "wait 1", "call RandomBoxGetPopup.Close", "wait 1", "call RandomBoxPopup.Close", "wait 1" };
            string output = run.Play(Cmd(Start, "call MainSceneScript.OnStagePlay 0", "wait 4", "key escape", "wait 2",
                Enumerable.Repeat(new[] { "swipe left", "swipe down" }, 7).SelectMany(x => x).ToArray(), "wait 8", box, box));
            // Index 2 is the text after the second box was opened. Its prize is Extra Moves, and
            // after the box closes the stage's extra-move counter reads 4.
            string second = output.Split("> call ResultStagePopup.OpenRandomBox")[2];
            Assert.Contains("randomboxGetPopup/itemName: Extra Moves", second);
            Assert.Contains("~ Data_Manager/m_TopInfo_Stage/m_Item_AddMoveTxt: 4", second.Split("> call RandomBoxPopup.Close")[1]);
        }

        [Fact]
        public void BoxDrawsLeaveOutMusicWhosePiecesAreComplete()
        {
            // 800 stars pay for 40 boxes of 20. The pieces for music 2 and 3 are preset at 5 and
            // 8, and none of the 80 prizes may be one of them; their counts stay as set.
            var run = Player();
            Player(run, p => { p.totalStar = 800; p.SetExtraItem("MUSIC_02_PIECE", 5); p.SetExtraItem("MUSIC_03_PIECE", 8); });
            var box = new[] { "call RandomBoxInfo.RewardOpen", "call RandomBoxPopup.ShowFreeGift", "call RandomBoxGetPopup.Close",
                "call RandomBoxPopup.ShowAdGift", "call RandomBoxGetPopup.Close", "call RandomBoxPopup.Close" };
            // The 40 box sequences run back to back, with no waits in between.
            string output = run.Play(Cmd(Start, Enumerable.Repeat(box, 40).SelectMany(x => x).ToArray()));
            Assert.Equal(80, Regex.Matches(output, "\\+ shown " + Box + "/randomboxGetPopup\n").Count);   // 40 boxes, two prizes each
            Assert.DoesNotContain("Beat 2 Piece", output);
            Assert.DoesNotContain("Beat 3 Piece", output);
            var p = Player(run);
            Assert.Equal((800, 5, 8), (p.usedStar, p.GetExtraItem("MUSIC_02_PIECE"), p.GetExtraItem("MUSIC_03_PIECE")));
        }

        // ---- job 10: reward gift popup every 5 plays ----

        [Fact]
        public void GiftPopupOffersAVideoPrizeOnTheFifthPlayAndNotOnTheNext()
        {
            var run = Player();
            // With TotalPlayTime at 4, the classic game started in this run is the fifth play, the
            // one on which the gift popup offers its video prize.
            Prefs(run, j => j["ints"]["TotalPlayTime"] = 4);
            string fifth = run.Play(Start, "call MainSceneScript.OnClassic", "wait 4", "call RewardGiftPopup.ShowRewardGift", "wait 1", "screen", "key escape", "wait 1");
            Assert.Contains("+ shown Button_Manager/m_RewardGiftPopup", fifth);
            Assert.Contains("[Ads] rewarded video shown", fifth);
            Assert.Contains("+ shown Button_Manager/m_RewardGiftPopup/getContents", fifth);
            Assert.Matches("Button_Manager/m_RewardGiftPopup/itemName \\(0,0\\): .+", fifth);
            Assert.Contains("- hidden Button_Manager/m_RewardGiftPopup", fifth);
            // The popup records the play count at which it was shown.
            Assert.Equal(5, (int)Prefs(run)["ints"]["LastGiftpopup"]);
            var p = Player(run);
            Assert.True(p.coin + p.itemCount.Sum() + p.extraList.Sum(e => e.value) > 320 + 15, "the prize was saved");

            File.Delete(Path.Combine(run.SaveDir, "GameSceneData.bin"));        // that game was finished: the next start is a fresh one
            string sixth = run.Play(Start, "call MainSceneScript.OnClassic", "wait 4");
            // A sixth play offers no gift popup.
            Assert.DoesNotContain("m_RewardGiftPopup", sixth);
        }

        // ---- job 11: music collection ----

        const string Row = "Button_Manager/m_MusicCollect_Obj/collectionSetRoot/collectionPrefab(Clone)/";

        [Fact]
        public void CollectionShowsSetsPaysACompleteSetOncePreviewsAPieceUnderItsAlbumTitle()
        {
            // Set 1 is saved with all four pieces and set 2 with three. The run reads the
            // collection screen, presses reward on set 2 and then twice on set 1, previews piece
            // MC_01_2, and closes the preview.
            var run = Player();
            Player(run, p =>
            {
                var done = new MusicCollectionDataStatus(1); done.clearIndex.AddRange(new[] { "MC_01_1", "MC_01_2", "MC_01_3", "MC_01_4" });
                var part = new MusicCollectionDataStatus(2); part.clearIndex.AddRange(new[] { "MC_02_1", "MC_02_2", "MC_02_3" });
                p.musicCollectionStatus.Add(done); p.musicCollectionStatus.Add(part);
            });
            string output = run.Play(Start, "call Button_Manager.Button_Music", "wait 1", "screen",
                "click collectionPrefab(Clone)/btnReward#2", "wait 1", "click collectionPrefab(Clone)/btnReward#1", "wait 1", "click collectionPrefab(Clone)/btnReward#1", "wait 2", "screen",
                "click MC_01_2", "wait 1", "screen", "call CollectionPreviewPopup.ButtonPreview", "wait 1", "screen", "call CollectionPreviewPopup.Close", "wait 1", "screen");
            // Rows are 300 units apart on screen: the row at y -150 shows 4/4, and the one at -450
            // shows 3/4.
            Assert.Contains(Row + "txtProgress (360,-150): 4/4", output);
            Assert.Contains(Row + "txtProgress (360,-450): 3/4", output);
            Assert.Contains(Row + "txtDescription (360,-750): Beat 2: the climb", output);
            Assert.Contains(Gold + "620", output);                 // set 1 pays 300 once; set 2 (3 of 4) pays nothing
            // 920 would mean the second click on set 1 had paid again.
            Assert.DoesNotContain("920", output);
            Assert.True(Player(run).GetCollectionStatus(1).isReward);
            Assert.False(Player(run).GetCollectionStatus(2).isReward);
            // the piece preview names its album (Beat 1) and plays its pattern (the 2 and 4 loops)
            Assert.Contains("Data_Manager/m_CollectionPreviewPopup/title (0,0): Beat 1\nBeat 1: small numbers(2/4)", output);
            // The text between opening and closing the preview: the pattern channels play and the
            // main music does not.
            string preview = output.Split("> call CollectionPreviewPopup.ButtonPreview")[1].Split("> call CollectionPreviewPopup.Close")[0];
            Assert.Contains("playing Sound_Manager/child0: SetA0", preview);
            Assert.Contains("playing Sound_Manager/child1: SetA1", preview);
            Assert.DoesNotContain("m_MainBGM", preview);
            // Closing the preview starts the main music again.
            Assert.Contains("playing Sound_Manager/m_MainBGM", output.Split("> call CollectionPreviewPopup.Close")[1]);
        }

        [Fact]
        public void ANewCollectionPieceMadeOnTheBoardIsSavedAndShownDuringPlay()
        {
            // Three rounds of swipes on a new classic game make the first piece of set 1. A popup
            // shows its description and is hidden again, and the piece is saved in set 1's list.
            var run = Player();
            string output = run.Play(Cmd(Start, "call MainSceneScript.OnClassic", "wait 4", Swipes(3)));
            Assert.Contains("Clear!!!! MC_01_1", output);           // the board held only 2s and 4s
            Assert.Contains("+ shown Data_Manager/m_CollectionGetPopup", output);
            Assert.Contains("~ Data_Manager/m_CollectionGetPopup/txtDescription: Beat 1: small numbers", output);
            Assert.Contains("- hidden Data_Manager/m_CollectionGetPopup", output);
            Assert.Contains("MC_01_1", Player(run).GetCollectionStatus(1).clearIndex);
        }

        // ---- job 12: My BGM slots ----

        [Fact]
        public void MyBgmSavesTheBoardsPatternIntoASlotThenPlaysAndStopsIt()
        {
            // One round of swipes puts tiles on the board. Then the settings and My BGM popups
            // open, and slots1's save button stores the board's pattern in slots[1], while
            // slots[0] stays empty.
            var run = Player();
            string save = run.Play(Cmd(Start, "call MainSceneScript.OnClassic", "wait 4", Swipes(1), "call Button_Manager.PopupOpen setting_popup", "wait 1",
                "call Button_Manager.Button_MyBGMSetting", "wait 1", "click slots1/btnSave", "wait 1"));
            Assert.Contains("+ shown Button_Manager/m_MyBGMSetting_Obj", save);
            Assert.Contains("- hidden Button_Manager/m_MyBGMSetting_Obj", save);     // saving closes the popup
            var slot = Player(run).slots[1];
            Assert.NotNull(slot);
            Assert.Null(Player(run).slots[0]);
            Assert.True(slot.bgmData.Length == 12 && slot.bgmData[0] + slot.bgmData[1] > 0, "the board's 2s and 4s are in the slot");

            // The second run plays slot 1 and then stops it, taking a screen after each.
            string play = run.Play(Start, "call Button_Manager.PopupOpen setting_popup", "wait 1", "call Button_Manager.Button_MyBGMSetting", "wait 1",
                "click slots1/btnPlay", "wait 1", "screen", "click slots1/btnStop", "wait 1", "screen");
            // Split at the stop click: the text before it is while playing, the text after it is
            // after stopping.
            string playing = play.Split("> click slots1/btnStop")[0], stopped = play.Split("> click slots1/btnStop")[1];
            for (int i = 0; i < 12; i++)
                Assert.Equal(slot.bgmData[i] > 0, playing.Contains($"playing Sound_Manager/child{i}: SetA{i}"));
            // Only the last screen before the stop is checked for the main music.
            Assert.DoesNotContain("m_MainBGM", playing.Substring(playing.LastIndexOf("> screen")));
            Assert.Contains("playing Sound_Manager/m_MainBGM", stopped);
            Assert.DoesNotContain("Sound_Manager/child", stopped);
            // After the stop, no BGM slot is selected (-1).
            Assert.Equal(-1, Player(run).selectedBgm);
        }

        // ---- job 13: album (beat) select ----

        const string Beat = "Button_Manager/m_BeatSelect_Obj/";

        /// <summary>
        /// Five pieces of music 2 unlock Beat 2: the first visit moves forward to it, gets it and
        /// selects it. The second visit opens on Beat 2 and moves forward twice to Beat 4, where a
        /// purchase attempt fails, so nothing is bought.
        /// </summary>
        [Fact]
        public void AlbumSelectUnlocksWithPiecesSelectsAnOwnedAlbumAndABuyEndsUnpaid()
        {
            var run = Player();
            Player(run, p => p.SetExtraItem("MUSIC_02_PIECE", 5));
            string output = run.Play(Start, "call Button_Manager.Button_BeatSelect", "wait 2", "screen", "call BeatSelectPopup.Select_Forward", "wait 1",
                "call BeatSelectPopup.Button_Get", "wait 1", "call BeatSelectPopup.Button_Select", "wait 1",
                "call Button_Manager.Button_BeatSelect", "wait 2", "call BeatSelectPopup.Select_Forward", "wait 1", "call BeatSelectPopup.Select_Forward", "wait 1",
                "call BeatSelectPopup.Button_Purchase", "wait 2", "call BeatSelectPopup.CloseButton", "wait 1");
            Assert.Contains(Beat + "m_ButtenSelect_Label (0,0): Playing", output);          // the album in use
            Assert.Contains("+ shown " + Beat + "m_Button_Get", output);                     // Beat 2: all 5 pieces
            // Index 2 is everything after the second opening of the popup.
            string reopened = output.Split("> call Button_Manager.Button_BeatSelect")[2];
            Assert.Contains("~ " + Beat + "m_GameSceneAlbumTitle: Beat 2", reopened);
            Assert.Contains("~ " + Beat + "m_ButtenSelect_Label: Playing", reopened);        // Beat 2 is now owned and in use
            // Before moving forward, the reopened popup no longer offers a get button for the
            // owned Beat 2.
            Assert.DoesNotContain("+ shown " + Beat + "m_Button_Get\n", reopened.Split("> call BeatSelectPopup.Select_Forward")[0]);
            // The selection is saved in prefs as 1 for Beat 2.
            Assert.Equal(1, (int)Prefs(run)["ints"]["SELECTED_BEAT"]);
            Assert.Contains("+ shown " + Beat + "m_Button_Purchase", reopened);             // Beat 4 is sold
            // The store refuses product music_04, whose button shows $0.01.
            Assert.Contains("OnPurchaseFailed: FAIL. Product: 'music_04'", output);
            Assert.Contains(Beat + "m_Button_Purchase_txt: $0.01", output);
            var p = Player(run);
            Assert.DoesNotContain("ALBUM_4", p.musicItem);
            Assert.Contains("ALBUM_2", p.musicItem);                                         // saved: still owned after a restart
            // Gold stays 320 and no vip item exists: the failed buy charged nothing.
            Assert.Equal((320, -1), (p.coin, p.GetExtraItem("vip")));
        }
    }
}
