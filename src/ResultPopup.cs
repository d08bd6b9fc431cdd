/*
 * Shows the end-of-game result for the score-based mode and settles its side effects when the
 * popup is enabled: it updates play counters and the high score in PlayerPrefs, credits coins,
 * sets up the character display, and reports ranking, mission and achievement progress. OnEnable
 * also decides whether the rating window is due and stores that in isShowRatingWindow. GotoMain
 * and GotoRetry first let ShowRating open that window with the navigation call as its completion.
 * Otherwise they may show an interstitial ad whose close handler does the navigation, or they
 * navigate at once. Data_Manager.isSceneLoading blocks repeated taps while navigation is under
 * way.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;

public class ResultPopup : MonoBehaviour
{

    public UICharacter m_Character;
    public GameObject m_HighScorePart;
    public GameObject m_BestScorePart;
    public TextMeshProUGUI m_Label_HighScore;
    public TextMeshProUGUI m_Label_Score_TItle;
    public TextMeshProUGUI m_Label_Score;
    public TextMeshProUGUI m_Label_GetCoin;

    public Image m_Face;
    public Image m_Body;
    public TextMeshProUGUI m_CharacterNum;
    public Image m_EyeSprite;
    public Image m_MouthSprite;

    public RatePopup m_Rate_Window;
    public TextMeshProUGUI m_HighScoreLeftLabel;
    public TextMeshProUGUI m_HighScoreRIghtLabel;

    public Image m_RIbbon;
    public Image m_BG;
    public TextMeshProUGUI m_YouGet;

    public Sound_Manager m_Sound_Manager;

    /// <summary>
    /// Set in OnEnable on a due rating and cleared by ShowRating, so the window opens at most once
    /// per enable.
    /// </summary>
    bool isShowRatingWindow;

    // Use this for initialization
    void OnEnable()
    {
        Data_Manager.Instance.DeleteSaveData();
        PlayerPrefs.SetInt("BeatChangeGuideCount", PlayerPrefs.GetInt("BeatChangeGuideCount", 0) + 1);
        Data_Manager.Instance.Play_SFX(SFX.RESULT_SOUND);
        Data_Manager.Instance.state = MENU_STATE.RESULT;
        // Read before the high score may be overwritten below, so this local keeps the previous
        // best, and the ranking report further down compares against it as well.
        var highscore = PlayerPrefs.GetInt("HighScore", 0);
        int clearCount = PlayerPrefs.GetInt("StageClear", 0);
        // Pre-increment stores and uses the new count, so the first clear ever yields 1.
        PlayerPrefs.SetInt("StageClear", ++clearCount);
        if (Data_Manager.Instance.m_Score > highscore)
        {
            m_HighScorePart.SetActive(true);
            m_BestScorePart.SetActive(false);
            PlayerPrefs.SetInt("HighScore", Data_Manager.Instance.m_Score);
        }
        else
        {
            m_HighScorePart.SetActive(false);
            m_BestScorePart.SetActive(true);
            m_Label_HighScore.text = "Best " + PlayerPrefs.GetInt("HighScore");
        }

        m_Label_Score.text = Data_Manager.Instance.m_Score + "";
        // Coins are the collected coins plus a quarter of a percent of the score, truncated. A
        // score of 10000 adds 25, and a score of 399 adds 0.
        int coin = Data_Manager.Instance.m_GetCoin + (int)((float)Data_Manager.Instance.m_Score * 0.0025f);
        m_Label_GetCoin.text = coin + "";



        // When isLoadGameResultOn is set, the label still shows the amount but no coins are
        // credited.
        if (Data_Manager.Instance.isLoadGameResultOn)
        {
        }
        else
        {
            Data_Manager.Instance.AddCoin(coin);
        }

        int highestNum = Data_Manager.Instance.m_currentHighestNum;

        m_Character.cellType = BlockType.Normal;
        m_Character.SetCharacter(highestNum, true);
        Debug.Log("Data_Manager.Instance.m_Score : " + Data_Manager.Instance.m_Score);
        Debug.Log("HighScore : " + highscore);
        // 랭킹 보고
        if (Data_Manager.Instance.m_Score > highscore)
        {
            Native_Manager.Instance.ReportBestScore(Data_Manager.Instance.m_Score);
        }

        // 미션
        if (MainSceneScript.mode == GameMode.Classic)
        {
            Data_Manager.Instance.m_Mission_Manager.ReportMission(0, Data_Manager.Instance.m_Score);
        }

        if (Social.localUser.authenticated)
        {
            int curscore = Data_Manager.Instance.m_Score;
            // Each threshold is checked on its own, so a score of 10500 reports 10000, 7000, 5000,
            // 3000 and 2000 in one pass.
            if (curscore >= 20000)
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_20000);
            if (curscore >= 10000)
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_10000);
            if (curscore >= 7000)
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_7000);
            if (curscore >= 5000)
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_5000);
            if (curscore >= 3000)
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_3000);
            if (curscore >= 2000)
                Native_Manager.Instance.ReportAchievement(ACHIEVEMENT.Score_2000);
        }
        // 리뷰
        // 클리어 수가 10의 배수일 때마다
        if (clearCount % 10 == 0)
            if (PlayerPrefs.GetInt("RateComplete", 0) == 0)
                if (PlayerPrefs.GetInt("RateIgnore", 0) < 3)
                {
                    if (clearCount > 0)
                    {
                        isShowRatingWindow = true;
                    }
                }

        // Set last, after all result bookkeeping above is done.
        Data_Manager.Instance.isResultEnd = true;
    }

    /// <summary>
    /// Packs the saved and current local times as year*1000 + month*10 + day*24 + hour and returns
    /// true when the difference is at least 24. Saved day 5 hour 10 and now day 6 hour 10 in the
    /// same month gives 24, so it returns true. Missing keys default to 0, which makes the
    /// difference very large.
    /// </summary>
    bool CheckLastRate()
    {
        var year = PlayerPrefs.GetInt("RateYear", 0);
        var month = PlayerPrefs.GetInt("RateMonth", 0);
        var day = PlayerPrefs.GetInt("RateDay", 0);
        var hour = PlayerPrefs.GetInt("RateHour", 0);

        var ryear = System.DateTime.Now.ToLocalTime().Year;
        var rmonth = System.DateTime.Now.ToLocalTime().Month;
        var rday = System.DateTime.Now.ToLocalTime().Day;
        var rhour = System.DateTime.Now.ToLocalTime().Hour;

        int lastRateTime = ((year * 1000) + (month * 10) + (day * 24) + hour);
        int nowTime = ((ryear * 1000) + (rmonth * 10) + (rday * 24) + rhour);

        int elapsed = nowTime - lastRateTime;
        if (elapsed >= 24)
            return true;
        return false;
    }



    void Start()
    {
    }



    /// <summary>
    /// Maps a power-of-two block value from 2 to 4096 to an index from 0 to 11, for example 64 to
    /// 5. Any other value falls through to 0, the same index as 2.
    /// </summary>
    int returnBlockNum(int blockNum)
    {
        int index = 0;

        switch (blockNum)
        {
            case 2: index = 0; break;
            case 4: index = 1; break;
            case 8: index = 2; break;
            case 16: index = 3; break;
            case 32: index = 4; break;
            case 64: index = 5; break;
            case 128: index = 6; break;
            case 256: index = 7; break;
            case 512: index = 8; break;
            case 1024: index = 9; break;
            case 2048: index = 10; break;
            case 4096: index = 11; break;
        }

        return index;
    }

    /// <summary>
    /// Inverse of returnBlockNum: index 0 to 11 maps to 2 to 4096, for example 9 to 1024. Indexes
    /// out of range give 0.
    /// </summary>
    int returnArrayNum(int index)
    {
        int blockNum = 0;
        switch (index)
        {
            case 0: blockNum = 2; break;
            case 1: blockNum = 4; break;
            case 2: blockNum = 8; break;
            case 3: blockNum = 16; break;
            case 4: blockNum = 32; break;
            case 5: blockNum = 64; break;
            case 6: blockNum = 128; break;
            case 7: blockNum = 256; break;
            case 8: blockNum = 512; break;
            case 9: blockNum = 1024; break;
            case 10: blockNum = 2048; break;
            case 11: blockNum = 4096; break;
        }
        return blockNum;
    }

    public void ShowInstAds()
    {
        var remove = PlayerPrefs.GetInt("RemoveAds", 0);
        var view = PlayerPrefs.GetInt("ViewInstAds", 0);

        // The ad is skipped once RemoveAds holds any non-zero value.
        if (remove == 0)
        {
            Ads_Manager.Instance().showResultAds();
        }
    }

    /// <summary>
    /// Unlike GotoRetry, no play-time condition applies to the ad here.
    /// </summary>
    public void GotoMain()
    {

        if (Data_Manager.isSceneLoading) return;
        Data_Manager.isSceneLoading = true;
        Data_Manager.Instance.m_Sound_Manager.SetStop(true);
        bool removeAds = PlayerPrefs.GetInt("RemoveAds", 0) == 1;
        // If the rating window opens, the loading flag is reset and this popup hides. The rating
        // window's completion then carries out the navigation.
        if (ShowRating(Data_Manager.Instance.m_Button_Manager.Button_MainMenu))
        {
            Data_Manager.isSceneLoading = false;
            gameObject.SetActive(false);
        }
        else
        {
            if (Ads_Manager.Instance().IsInterstitialLoaded() && !removeAds)
            {
                // The handler clears itself before navigating, so a later interstitial close does
                // not repeat it. On this path true is passed to the navigation call.
                Ads_Manager.Instance().OnInterstitialAdClose = () =>
                {
                    Ads_Manager.Instance().OnInterstitialAdClose = null;
                    Data_Manager.Instance.m_Button_Manager.Button_MainMenu(true);
                };
                Ads_Manager.Instance().showResultAds();
            }
            else
            {
                Data_Manager.Instance.m_Button_Manager.Button_MainMenu();
            }
        }
        
    }
    public void GotoRetry()
    {
        if (Data_Manager.isSceneLoading) return;
        Data_Manager.isSceneLoading = true;
        Data_Manager.Instance.m_Sound_Manager.SetStop(true);
        var playTime = PlayerPrefs.GetInt("TotalPlayTime", 0);
        bool removeAds = PlayerPrefs.GetInt("RemoveAds", 0) == 1;
        // An ad is due on play times 5, 8, 11 and so on. Play times 6 or 7 give none.
        bool showAds = playTime > 4 && (playTime - 5) % 3 == 0;

        if (ShowRating(Data_Manager.Instance.m_Button_Manager.Button_Retry))
        {
            gameObject.SetActive(false);
            Data_Manager.isSceneLoading = false;
        }        
        else
        {
            if (showAds && Ads_Manager.Instance().IsInterstitialLoaded() && !removeAds)
            {
                Ads_Manager.Instance().OnInterstitialAdClose = () =>
                {
                    Ads_Manager.Instance().OnInterstitialAdClose = null;
                    Data_Manager.Instance.m_Button_Manager.Button_Retry(true);
                };
                Ads_Manager.Instance().showResultAds();
            }
            else
            {
                Data_Manager.Instance.m_Button_Manager.Button_Retry();
            }
        }        
    }

    /// <summary>
    /// Opens the rating window only if one is due. It hands over the completion callback and clears
    /// the flag, so a second call in the same enable returns false.
    /// </summary>
    public bool ShowRating(System.Action<bool> complete)
    {
        if (isShowRatingWindow)
        {
            m_Rate_Window.onComplete = complete;
            isShowRatingWindow = false;
            m_Rate_Window.gameObject.SetActive(true);
            return true;
        }

        return false;
    }
}
