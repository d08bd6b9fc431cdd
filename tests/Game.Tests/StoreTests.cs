/*
 * Scripts the menus, coin store, ads, stats, language, back key, rating, cloud save and debug
 * buttons through HostRun, then asserts on the text log it returns. Most scripts begin with Start,
 * so their commands run on stage select past the daily reward. Helpers cut that log at a command's
 * echo ("> command") and read the main coin label from it. WithPrefs writes a prefs file before a
 * run, so a test can begin with play counts, stats or clears already set. Several tests play twice
 * on one HostRun, or read the prefs and cloud save files afterwards, to check what persisted.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Coin store, ads, stats, language, help/rate/exit, back key, cloud save and the debug buttons, played from the start.</summary>
    public class StoreTests
    {
        // Past the start and the daily reward, on stage select with no popup open.
        static readonly string[] Start = { "wait 5", "call DailyRewardPopup.GetButton", "wait 2" };

        /// <summary>
        /// Puts Start ahead of the given commands in a new array; Start itself is left unchanged.
        /// </summary>
        static string[] From(params string[] more) => Start.Concat(more).ToArray();

        /// <summary>The last value the main coin label showed in this part of the output.</summary>
        static int Coins(string output) => int.Parse(Regex.Matches(output, @"m_Label_MainCoin(?: \(0,0\))?: (\d+)").Last().Groups[1].Value);

        /// <summary>
        /// Returns the log from the first echo of that command onward, so asserts see only what it
        /// and later commands printed. If the command never ran, IndexOf gives -1 and Substring
        /// throws, which fails the test.
        /// </summary>
        static string After(string output, string command) => output.Substring(output.IndexOf("> " + command));

        /// <summary>
        /// Builds a HostRun whose save directory already holds a prefs file with the given int
        /// entries and empty float and string maps. ints is a raw JSON fragment such as
        /// "HighScore":1234, placed between the braces, so several entries need commas between
        /// them.
        /// </summary>
        static HostRun WithPrefs(string ints)
        {
            var run = new HostRun();
            // The directory is created first because WriteAllText does not create missing folders.
            Directory.CreateDirectory(run.SaveDir);
            File.WriteAllText(Path.Combine(run.SaveDir, "playerprefs.json"), "{\"ints\":{" + ints + "},\"floats\":{},\"strings\":{}}");
            return run;
        }

        [Fact]
        public void CoinStoreRemoveAdsAndRestoreEndInTheStoresUnpaidAnswerAndGrantNothing()
        {
            var run = new HostRun();
            string o = run.Play(From("call Button_Manager.Button_Store", "call StorePopup.Purchase2500", "wait 1",
                "call StorePopup.RemoveAds", "wait 1", "call Button_Manager.Button_Restore", "key escape", "call InApp_Manager.PurchaseItem gold_2500", "wait 1",
                "call Button_Manager.Button_Store", "wait 1", "call PopupClose.CloseNoSet", "wait 1", "call Button_Manager.PopupClose m_Store_Obj",
                "call Button_Manager.Button_Store", "wait 1", "call PopupClose.Close", "wait 1", "call Button_Manager.Button_Store", "wait 1"));
            // Coins before the store first opens; every purchase here is declined, so this is also
            // the balance the test must end on.
            int coins = Coins(o.Substring(0, o.IndexOf("> call Button_Manager.Button_Store")));
            Assert.Contains("+ shown Button_Manager/m_Store_Obj", o);
            Assert.Contains("OnPurchaseFailed: FAIL. Product: 'gold_2500', PurchaseFailureReason: PaymentDeclined", o);
            Assert.Contains("OnPurchaseFailed: FAIL. Product: 'remove_ad', PurchaseFailureReason: PaymentDeclined", o);
            Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", o); // Android restores at start (CheckVip)
            Assert.Equal(2, Regex.Matches(o, "- hidden Data_Manager/m_LoadingScreen").Count);       // the indicator goes once the answer is in
            // Escape after the restore attempt closes the store popup.
            Assert.Contains("- hidden Button_Manager/m_Store_Obj", After(o, "key escape"));
            Assert.Contains("! no public method InApp_Manager.PurchaseItem", o);                   // no scene button reaches the store's grant
            Assert.Equal(coins, Coins(o));
            // The prefs file is read after Play returns; no RemoveAds key means the declined
            // purchase stored nothing.
            Assert.DoesNotContain("RemoveAds", File.ReadAllText(Path.Combine(run.SaveDir, "playerprefs.json")));
            Assert.Contains("+ shown Button_Manager/m_Store_Obj", o.Split("> call Button_Manager.Button_Store").Last()); // a plain close after a no-set close frees the menu again
        }

        [Fact]
        public void FreeCoinsFromAVideoAndAnInterstitialOnEveryReturnFromTheFifthGame()
        {
            // TotalPlayTime is seeded at 3, so the two classic games played here count as the next
            // two, where only the second shows an interstitial.
            var run = WithPrefs("\"TotalPlayTime\":3");
            string o = run.Play(From("wait 2", "call Button_Manager.GetFreeCoin", "wait 2",
                "call MainSceneScript.OnClassic", "wait 3", "call Button_Manager.Button_MainMenuAndAdView", "wait 4",
                "call MainSceneScript.OnClassic", "wait 3", "call Button_Manager.Button_MainMenuAndAdView", "wait 4"));
            Assert.Contains("[Ads] banner hidden", o.Substring(0, o.IndexOf("~ scene New_UI")));   // none on stage select
            Assert.Contains("+ shown Button_Manager/m_FreeCoin_Obj", o);                          // a video is loaded
            string coin = After(o, "call Button_Manager.GetFreeCoin");
            Assert.Contains("[Ads] rewarded video shown, watched to the end", coin);
            // The video adds exactly 30 coins: the last value before GetFreeCoin, plus 30, must
            // equal the last value shown before the first classic game starts.
            Assert.Equal(Coins(o.Substring(0, o.IndexOf("> call Button_Manager.GetFreeCoin"))) + 30, Coins(coin.Substring(0, coin.IndexOf("> call MainSceneScript.OnClassic"))));

            // Splitting on the OnClassic echo and dropping the text before it leaves one chunk per
            // game, each running to the next game's start or to the end of the log.
            string[] games = o.Split("> call MainSceneScript.OnClassic").Skip(1).ToArray();
            Assert.All(games, g => Assert.Contains("[Ads] banner shown at Bottom", g));
            Assert.All(games, g => Assert.Contains("[Ads] banner hidden", After(g, "call Button_Manager.Button_MainMenuAndAdView")));
            Assert.DoesNotContain("interstitial shown", games[0]);                  // 4th game
            Assert.Contains("[Ads] interstitial shown and closed", games[1]);       // 5th game
        }

        [Fact]
        public void StatsShowTheShareFoundPerTierAndACellOpensItsAnimal()
        {
            // Seeds 150 made tiles of 2, 3 of 16 and a high score, then opens the stats from
            // inside a classic game and picks the fourth cell.
            string o = WithPrefs("\"ClassicPlayTime\":1,\"GetNum_Cell_2\":150,\"GetNum_Cell_16\":3,\"HighScore\":1234").Play(From(
                "call MainSceneScript.OnClassic", "wait 3", "call Button_Manager.Button_Stats", "click CellObjects3", "key escape", "key escape"));
            Assert.Contains("~ Button_Manager/m_Stats_Obj/m_HighScore_Label: 1234", o);
            Assert.Contains("~ Button_Manager/m_Stats_Obj/CellCountTexts0: 25%", o);   // 150 of 600
            Assert.Contains("~ Button_Manager/m_Stats_Obj/CellCountTexts3: 1%", o);    // 3 of 200
            string animal = After(o, "click CellObjects3");
            Assert.Contains("~ Button_Manager/m_Stats_Obj/m_DescScript/title: Block 16", animal);
            Assert.Contains("~ Button_Manager/m_Stats_Obj/m_DescScript/character/m_CharacterNum: 16", animal);
            Assert.Contains("~ Button_Manager/m_Stats_Obj/m_DescScript/description: Made by merging two 8 blocks.", animal);
            // One chunk per escape: back[0] runs from the first escape to the second, back[1] from
            // the second to the end.
            string[] back = o.Split("> key escape").Skip(1).ToArray();
            Assert.Contains("- hidden Button_Manager/m_Stats_Obj/m_DescScript", back[0]);
            // No line ending at m_Stats_Obj itself means the first escape closed only the
            // description, not the stats popup.
            Assert.DoesNotContain("m_Stats_Obj\n", back[0]);
            Assert.Contains("- hidden Button_Manager/m_Stats_Obj", back[1]);
        }

        [Fact]
        public void LanguageSwitchChangesTheTextsAndKeepsTheChoice()
        {
            var run = new HostRun();
            // Opens settings, then the language list, switches to Korean and closes both popups,
            // so the next play starts with the choice already stored.
            string o = run.Play(From("call Button_Manager.PopupOpen setting_popup", "call Button_Manager.Button_Language",
                "call LanguagePopup.SetLanguage Korean", "call LanguagePopup.Close", "call MenuPopup.CloseMenu"));
            Assert.Contains("+ shown Button_Manager/m_Language_Obj", o);
            Assert.Contains("~ Data_Manager/tempRandomboxInfo/description: 별을 모아 별 상자를 여세요.", After(o, "call LanguagePopup.SetLanguage"));
            Assert.Contains("- hidden Button_Manager/setting_popup", o);

            // A second play on the same run: the screen must show the Korean text before any
            // switch, proving the choice was saved.
            string again = run.Play("wait 5", "screen", "call Button_Manager.PopupOpen setting_popup", "call Button_Manager.Button_Language", "call LanguagePopup.SetLanguage Japanese");
            Assert.Contains("Data_Manager/tempRandomboxInfo/description (0,0): 별을 모아 별 상자를 여세요.", again);
            Assert.Contains("~ Data_Manager/tempRandomboxInfo/description: Collect stars to open the star box.", After(again, "call LanguagePopup")); // no phrases: English
        }

        [Fact]
        public void BackKeyClosesTheTopPopupFirstThenOpensExitAndInGamePause()
        {
            string o = WithPrefs("\"ClassicPlayTime\":1").Play(From("call Button_Manager.PopupOpen setting_popup", "call Button_Manager.Button_Language",
                "key escape", "key escape", "call Button_Manager.Button_Help", "key escape", "key escape", "key escape",
                "call MainSceneScript.OnClassic", "wait 3", "key escape", "key escape"));
            // k[i] is the log after the (i+1)-th escape up to the next one; seven escapes give
            // k[0] to k[6], matched in order to the popups opened above.
            string[] k = o.Split("> key escape").Skip(1).ToArray();
            Assert.Contains("- hidden Button_Manager/m_Language_Obj", k[0]);
            Assert.DoesNotContain("setting_popup", k[0]);
            Assert.Contains("- hidden Button_Manager/setting_popup", k[1]);
            Assert.Contains("- hidden Button_Manager/m_Help", k[2]);
            Assert.Contains("+ shown Touch_Manager/m_ExitPopup", k[3]);             // nothing left open on stage select
            Assert.Contains("- hidden Touch_Manager/m_ExitPopup", k[4]);
            Assert.Contains("+ shown Button_Manager/m_PausePopup", k[5]);           // in a game: pause
            Assert.Contains("- hidden Button_Manager/m_PausePopup", k[6]);
        }

        [Fact]
        public void ShareLinksHelpDeskAndExitReachTheDevice()
        {
            // Each button is called by name; only the device-facing lines they print (share text,
            // opened pages, help message, quit) are asserted.
            string o = new HostRun().Play(From("call Button_Manager.Button_Share_main", "call Button_Manager.Button_PP", "call Button_Manager.Button_TOS",
                "call Button_Manager.Button_ADC", "call Button_Manager.Button_MoreGame", "call Button_Manager.Button_Customer", "key escape",
                "key escape", "call ExitPopup.ExitButton"));
            Assert.Contains("Share: \"2048 Music Puzzle\" subject \"\": Merge the music animals and build your own beat!", o);
            Assert.Contains("OpenURL http://games.publisher.example/en/PrivacyPolicy.html", o);
            Assert.Contains("OpenURL http://games.publisher.example/en/TermsOfService.html", o);
            Assert.Contains("OpenURL http://games.publisher.example/en/AdvertisingChoices.html", o);
            Assert.Contains("OpenURL https://play.google.com/store", After(o, "call Button_Manager.Button_MoreGame"));
            Assert.Contains("~ Button_Manager/m_BasicPopup/msgbox: For help, please contact us by email.", o);
            Assert.Contains("Application.Quit", After(o, "call ExitPopup.ExitButton"));
        }

        [Fact]
        public void EveryTenthResultAsksForARatingOnceRated()
        {
            // StageClear seeded at 9 makes the result reached here, after Touch_Manager.Test and
            // giving up, the tenth.
            var run = WithPrefs("\"StageClear\":9");
            string o = run.Play(From("call MainSceneScript.OnClassic", "wait 3", "call Touch_Manager.Test", "wait 2",
                "call Button_Manager.GameOver_GiveUp2 chance_popup", "wait 4", "call ResultPopup.GotoMain", "call RatePopup.RateButton", "wait 3"));
            // The rate window must appear on the way back to the main screen.
            Assert.Contains("+ shown Data_Manager/m_Rate_Window", After(o, "call ResultPopup.GotoMain"));
            Assert.Contains("OpenURL https://play.google.com/store", After(o, "call RatePopup.RateButton"));
            Assert.Contains("\"RateComplete\": 1", File.ReadAllText(Path.Combine(run.SaveDir, "playerprefs.json")));
        }

        [Fact]
        public void CloudSaveAndLoadRoundTripThePlayersDataAndReloadTheScene()
        {
            var run = new HostRun();
            string o = run.Play(From("call Button_Manager.PopupOpen setting_popup", "call Button_Manager.Button_GoogleSave", "wait 1", "click btnAccept",
                "call Button_Manager.Button_Gold", "call Button_Manager.Button_GoogleLoad", "click btnYes", "wait 1", "click btnAccept", "wait 1",
                "call Button_Manager.ShowAchieveMent", "call Button_Manager.ShowLeaderBoard"));
            // Coins before the cloud save; the gold button then adds more, so after the load the
            // reloaded scene must show this smaller saved value again.
            int saved = Coins(o.Substring(0, o.IndexOf("> call Button_Manager.Button_GoogleSave")));
            Assert.Contains("~ Button_Manager/m_BasicPopup/msgbox: Your game was saved.", o);
            Assert.Contains("~ Button_Manager/setting_popup/saveTime: Last save:", o);
            Assert.Contains("~ Button_Manager/m_BasicPopup/msgbox: Your saved game was loaded.", After(o, "click btnYes"));
            Assert.Contains("~ Data_Manager/m_Label_MainCoin: " + saved, After(o, "click btnYes"));      // the reloaded scene shows the saved coins
            Assert.Contains("[PlayGames] achievements UI shown", o);
            Assert.Contains("[PlayGames] leaderboard UI shown", o);
            // The cloud save is a file under savedgames; its JSON holds the coin count at the time
            // of the save.
            Assert.Contains("\"coin\":" + saved, File.ReadAllText(Path.Combine(run.SaveDir, "savedgames", "savegame.bin")));
        }

        [Fact]
        public void CloudLoadWithNothingSavedKeepsTheLocalData()
        {
            string o = new HostRun().Play(From("call Button_Manager.Button_Gold", "call Button_Manager.Button_GoogleLoad", "click btnYes", "wait 1", "click btnAccept", "wait 1"));
            // With no cloud file the label must show the same coins as just before the load, gold
            // grant included.
            Assert.Contains("~ Data_Manager/m_Label_MainCoin: " + Coins(o.Substring(0, o.IndexOf("> call Button_Manager.Button_GoogleLoad"))), After(o, "click btnAccept"));
        }

        [Fact]
        public void CloudLoadOfUnreadableDataSaysSoAndKeepsTheLocalData()
        {
            var run = new HostRun();
            // A cloud file that is not JSON cannot be read; the load must report the network
            // message instead of loading.
            Directory.CreateDirectory(Path.Combine(run.SaveDir, "savedgames"));
            File.WriteAllText(Path.Combine(run.SaveDir, "savedgames", "savegame.bin"), "not json");
            string o = run.Play(From("call Button_Manager.Button_GoogleLoad", "click btnYes", "wait 1", "click btnAccept", "wait 1"));
            Assert.Contains("~ Button_Manager/m_BasicPopup/msgbox: Please check your network connection.", After(o, "click btnYes"));
            Assert.DoesNotContain("Your saved game was loaded.", o);
            Assert.Contains("- hidden Button_Manager/m_BasicPopup", After(o, "click btnAccept"));
            Assert.DoesNotContain("+ shown Data_Manager\n", After(o, "click btnAccept"));   // no reload
        }

        [Fact]
        public void DebugButtonsClearAndResetStagesAddCoinsAndSetBlocks()
        {
            var run = new HostRun();
            // StageAllClear, then a cloud save, so the stage data can be read back from the cloud
            // file.
            string o = run.Play(From("call Button_Manager.Button_Gold", "call Button_Manager.Button_StageAllClear", "wait 3", "call Button_Manager.Button_GoogleSave", "wait 1"));
            // Only the gold button changes coins in this play, so the final balance is the
            // starting one plus 100000.
            Assert.Equal(Coins(o.Substring(0, o.IndexOf("> call Button_Manager.Button_Gold"))) + 100000, Coins(o));
            string cloud = File.ReadAllText(Path.Combine(run.SaveDir, "savedgames", "savegame.bin"));
            // Every one of the eight stages is saved with three stars after StageAllClear.
            Assert.Equal(8, Regex.Matches(cloud, "\"star\":3").Count);

            // A new play on the same run resets the stages and saves again, overwriting the cloud
            // file read above.
            run.Play("wait 5", "call Button_Manager.Button_StageReset", "wait 3", "call Button_Manager.Button_GoogleSave", "wait 1");
            cloud = File.ReadAllText(Path.Combine(run.SaveDir, "savedgames", "savegame.bin"));
            Assert.DoesNotContain("\"star\":3", cloud);
            Assert.Contains("\"lastOpenLevel\":-1", cloud);

            // SetBlock 64 in a classic game must make the debug panel report each tier from 2 up
            // to 64, which the loop checks one value at a time.
            string board = run.Play("wait 5", "call MainSceneScript.OnClassic", "wait 3", "call Test_Script.SetBlock 64");
            foreach (var n in new[] { 2, 4, 8, 16, 32, 64 })
                Assert.Contains("~ MainSceneScript/debug_panel/m_Root/m_Panel_Prefab(Clone)/m_BlockNumText: " + n + "\n", After(board, "call Test_Script"));
        }
    }
}
