/*
 * Runs the stage-mode clear screen. On enable it records play time and analytics for the stage and
 * works out a 1 to 3 star rating from score thresholds. It then starts two coroutines: one pauses
 * music while the board panels switch to a smile, the other commits stars, milestone coins and
 * save data before playing the star animations. oldTotalStar is captured before ClearAnimation
 * raises PlayerData.instance.totalStar. It is the base for the reward strip in MoveReward, the
 * star counter and the random-box check in ShowRandomBox. The navigation buttons give the rating
 * window first claim through ShowRating, then an optional interstitial, then navigate, with
 * Data_Manager.isSceneLoading blocking repeated taps.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;

public class ResultStagePopup : MonoBehaviour
{
    public TextMeshProUGUI m_score;
    public TextMeshProUGUI m_stage;
    public TextMeshProUGUI m_gold;
    public TextMeshProUGUI m_totalstar;
    public TextMeshProUGUI m_debugMoveLeft;

    public Image[] m_star;

    public Button nextBtn;

    public RatePopup m_Rate_Window;
    public Sound_Manager m_Sound_Manager;
    public Animator clearStarAnim1;
    public Animator clearStarAnim2;
    public Animator clearStarAnim3;
    public Animator bonusStarAnim;
    public Animator[] moveStarAnim;
    public Animator rewardCoin200Anim;
    public Animator rewardCoin1000Anim;
    public Image[] moveStar;
    public Image mainStar;
    public starFxController starController;
    public GameObject[] rewardIcons;
    public Image[] rewardStars;
    public Sprite sprReward200;
    public Sprite sprReward1000;
    public GameObject dailyButton;
    /// <summary>
    /// The popup's own animator. ClearAnimation waits for its layer-0 state named "End" before
    /// playing the star animations.
    /// </summary>
    Animator thisAnimator;

    bool isShowRatingWindow;
    /// <summary>
    /// Total stars before this clear is applied. It is set in OnEnable before ClearAnimation adds
    /// the new stars.
    /// </summary>
    int oldTotalStar;
    /// <summary>
    /// Coins for this clear shown in m_gold. It is reset to 0 in OnEnable and raised by 10 on a
    /// first clear.
    /// </summary>
    int getCoins;

    /// <summary>
    /// Milestone coin amounts from gameSettingDict. The 50 amount is used when the milestone total
    /// is a multiple of 50, the other amount for the remaining milestones.
    /// </summary>
    int rewardGold_10;
    int rewardGold_50;

    public TextMeshProUGUI randomBoxStarCount;
    public Image randomBoxGauge;
    public TextMeshProUGUI randomBoxCount;
    public Button btnRandomBoxOpen;
    public Animator randomBoxAnim;

    /// <summary>
    /// Set once the player opens the random box from this popup. ShowRandomBox then no longer
    /// offers it automatically.
    /// </summary>
    bool randomboxOpend;

    void Awake()
    {
        thisAnimator = GetComponent<Animator>();

        rewardGold_10 = Data_Manager.Instance.gameSettingDict["GOLD_STAR_10"];
        rewardGold_50 = Data_Manager.Instance.gameSettingDict["GOLD_STAR_50"];
    }

    // Use this for initialization
    void OnEnable()
    {
        string stageLevelText = string.Empty;
        // Level 0 shows as HARD, 1 as NORMAL and 2 as EASY. Any other value leaves the debug text
        // without a level.
        if (Data_Manager.Instance.stageLevel == 0)
            stageLevelText = "HARD";
        else if (Data_Manager.Instance.stageLevel == 1)
            stageLevelText = "NORMAL";
        else if (Data_Manager.Instance.stageLevel == 2)
            stageLevelText = "EASY";

        ScoreData score = PlayerData.instance.GetScore(MainSceneScript.stageNum);
        // Elapsed time since stageStartTime, truncated to whole seconds, is added to both total
        // and clear play time.
        long playTime = (long)(Time.time - Data_Manager.Instance.stageStartTime);
        score.totalPlayTime += playTime;
        score.clearPlayTime += playTime;
        score.clearCount++;
        // Entries 0, 3 and 4 of itemUseCount are reported as Shuffle, Move and Hammer.
        Data_Manager.GA_Event_UseItem("Shuffle", score.itemUseCount[0], score.playCount);
        Data_Manager.GA_Event_UseItem("Move", score.itemUseCount[3], score.playCount);
        Data_Manager.GA_Event_UseItem("Hammer", score.itemUseCount[4], score.playCount);
        Data_Manager.GA_Event_PlayTime(score.totalPlayTime);
        Data_Manager.GA_Event_ClearTime(playTime, score.clearCount);

        int leftMove = Data_Manager.Instance.m_Game_Manager.GetLeftMove();
        int continueCount = Data_Manager.Instance.m_Continue_Count;
        m_debugMoveLeft.text = "남은이동수 : " + leftMove.ToString() + " : " + stageLevelText;

        //별 선별 로직
        int star = 1;
        // The highest threshold met wins, checked from clearStar3 down. With thresholds
        // 1000/2000/3000, a score of 2500 gives 2 stars. A score below all three keeps the initial
        // 1.
        if (Data_Manager.Instance.m_StageData.clearStar3 <= Data_Manager.Instance.m_Score)
            star = 3;
        else if (Data_Manager.Instance.m_StageData.clearStar2 <= Data_Manager.Instance.m_Score)
            star = 2;
        else if (Data_Manager.Instance.m_StageData.clearScore <= Data_Manager.Instance.m_Score)
            star = 1;
        Data_Manager.GA_Event_Clear(star, Data_Manager.Instance.m_Score, leftMove);
        Data_Manager.GA_Event_Continue();

        // Captured before ClearAnimation adds the new stars, so the strip, counter and random-box
        // check start from the pre-clear total.
        oldTotalStar = PlayerData.instance.totalStar;
        isShowRatingWindow = false;
        m_totalstar.text = PlayerData.instance.totalStar.ToString();
        MoveReward(0);

        UpdateRandomBox(oldTotalStar);

        // 마지막 스테이지일 경우 next버튼 비활성화
        if (MainSceneScript.stageNum == Data_Manager.MAX_STAGE - 1)
            nextBtn.interactable = false;

        PlayerPrefs.SetInt("BeatChangeGuideCount", PlayerPrefs.GetInt("BeatChangeGuideCount", 0) + 1);
        int stageClearCount = PlayerPrefs.GetInt("StageClear", 0);
        PlayerPrefs.SetInt("StageClear", ++stageClearCount);
        Data_Manager.Instance.Play_SFX(SFX.RESULT_SOUND);
        Data_Manager.Instance.state = MENU_STATE.RESULT;

        // Counts the score label up from 0 over 2.5 seconds with ease-in-out, showing the
        // truncated value each frame.
        LeanTween.value(0, Data_Manager.Instance.m_Score, 2.5f).setEase(LeanTweenType.easeInOutQuad)
            .setOnUpdate((float v) => {
                m_score.text = ((int)v).ToString();
            });

        // getCoins is still 0 at this point, so the branch below credits nothing. First-clear
        // coins are credited inside ClearAnimation.
        getCoins = 0;
        m_gold.text = string.Empty + getCoins;
        if (Data_Manager.Instance.isLoadGameResultOn) { /* Do nothing */ }
        else
        {
            Data_Manager.Instance.AddCoin(getCoins);
        }

        m_stage.text = LeanLocalization.GetTranslation("COMMON_04").Text + " " + (MainSceneScript.stageNum + 1);

        StartCoroutine(StopMusic());
        // StartCoroutine runs ClearAnimation up to its first yield at once. Stars, milestone coins
        // and the save are therefore applied before OnEnable continues.
        StartCoroutine(ClearAnimation(star));

        // Rating is due on every tenth stage clear, unless RateComplete is set or RateIgnore has
        // reached 3.
        if (stageClearCount % 10 == 0)
            if (PlayerPrefs.GetInt("RateComplete", 0) == 0)
                if (PlayerPrefs.GetInt("RateIgnore", 0) < 3)
                {
                    if (stageClearCount > 0)
                    {
                        isShowRatingWindow = true;
                    }
                }
        // Reported one-based, so stageNum 0 is reported as 1.
        Native_Manager.Instance.ReportBestStage(MainSceneScript.stageNum + 1);

        dailyButton.SetActive(false);
    }

    /// <summary>
    /// Unspent stars are the given total minus usedStar, and boxes are that divided by
    /// STAR_INTERVAL with integer division. The gauge is clamped to 0..1, so stars worth more than
    /// one interval still show a full bar. OnEnable passes oldTotalStar, and RewardStar passes each
    /// new total, so the display steps up as stars land.
    /// </summary>
    public void UpdateRandomBox(int star)
    {
        int unspentStar = star - PlayerData.instance.usedStar;
        int boxCount = unspentStar / Data_Manager.STAR_INTERVAL;
        randomBoxStarCount.text = unspentStar + "/" + Data_Manager.STAR_INTERVAL;
        randomBoxGauge.fillAmount = Mathf.Clamp01((float)(unspentStar) / (float)Data_Manager.STAR_INTERVAL);
        randomBoxCount.text = boxCount.ToString();
        if (unspentStar >= Data_Manager.STAR_INTERVAL)
        {
            btnRandomBoxOpen.interactable = true;
            randomBoxAnim.SetTrigger("get");
        }
        else
        {
            btnRandomBoxOpen.interactable = false;
            randomBoxAnim.SetTrigger("off");
        }
    }

    /// <summary>
    /// Stops sound, waits half a second, sets every board panel to a smile, waits another half
    /// second, then resumes sound.
    /// </summary>
    IEnumerator StopMusic()
    {
        m_Sound_Manager.SetStop(true);
        yield return new WaitForSeconds(0.5f);
        // The panel count is read once, after the first wait.
        int pcount = Data_Manager.Instance.m_Game_Manager.panelList.Count;

        for (int i = 0; i < pcount; i++)
        {
            Data_Manager.Instance.m_Game_Manager.panelList[i].StopAnimation();
            Data_Manager.Instance.m_Game_Manager.panelList[i].SetEmotionSmile();
        }

        yield return new WaitForSeconds(0.5f);

        m_Sound_Manager.SetStop(false);
    }

    /// <summary>
    /// Commits the result before any animation and then shows it. After the popup animator reaches
    /// "End", it fires one trigger per earned star, 0.4 seconds apart, and flies each newly earned
    /// star to the counter.
    /// </summary>
    IEnumerator ClearAnimation(int star)
    {
        ScoreData score = PlayerData.instance.GetScore(MainSceneScript.stageNum);

        // A stored star count of 0 means the stage was never cleared before, which earns 10 bonus
        // coins.
        if (score.star == 0)
        {
            getCoins += 10;
            m_gold.text = string.Empty + getCoins;
        }

        int oldStar = score.star;
        // Only the gain is added: 1 stored star and 3 earned adds 2, while a lower result adds
        // nothing.
        if (star > score.star)
            PlayerData.instance.totalStar += star - score.star;

        score.star = Mathf.Max(star, score.star);
        score.score = Mathf.Max(Data_Manager.Instance.m_Score, score.score);

        // Checks each newly reached total. Going from 48 to 51 checks 49, 50 and 51. Any of these
        // that is a multiple of STAR_INTERVAL pays coins: the 50 amount for 50 and the 10 amount
        // for other multiples.
        for (int i = oldTotalStar + 1; i <= PlayerData.instance.totalStar; i++)
        {
            if (i % Data_Manager.STAR_INTERVAL == 0 && i > 0)
            {
                int awardCoin = i % 50 == 0 ? rewardGold_50 : rewardGold_10;
                Data_Manager.Instance.AddCoin(awardCoin);
            }
        }
        
        // Credits the first-clear coins, or 0 when the stage was cleared before.
        Data_Manager.Instance.AddCoin(getCoins);

        PlayerData.instance.Save();
        PlayerData.instance.UpdateLastOpenLevel();

        yield return new WaitUntil(() => thisAnimator.GetCurrentAnimatorStateInfo(0).IsName("End"));

        bonusStarAnim.gameObject.SetActive(true);

        if (star > 0)
        {
            clearStarAnim1.SetTrigger("star" + 1);
            // Yielding 0 waits one frame, so the trigger is taken up before the timed pause.
            yield return 0;
            yield return new WaitForSeconds(0.4f);
        }
        if (star > 1)
        {
            clearStarAnim2.SetTrigger("star" + 2);
            yield return 0;
            yield return new WaitForSeconds(0.4f);
        }
        if (star > 2)
        {
            clearStarAnim3.SetTrigger("star" + 3);
            yield return 0;
            yield return new WaitForSeconds(0.4f);
        }

        // Example with oldStar 1 and star 3 (bonusStar 2): moveStar[1] flies up and the counter
        // shows old+1. It is then hidden by MoveStarToLeft(1), the strip is laid out again, and
        // moveStar[2] flies up for old+2. The third branch runs only when a never-starred stage
        // earns 3 stars.
        if (oldStar < star)
        {
            int bonusStar = star - oldStar;
            if (bonusStar > 0)
            {
                yield return StartCoroutine(MoveStarToTop(oldStar + 1));
                m_totalstar.text = "x " + (oldTotalStar + 1);
                yield return StartCoroutine(RewardStar(oldTotalStar + 1));
            }

            if (bonusStar > 1)
            {
                mainStar.color = Color.white;
                yield return StartCoroutine(MoveStarToLeft(oldStar));
                MoveReward(0, true);
                yield return StartCoroutine(MoveStarToTop(oldStar + 2));
                m_totalstar.text = "x " + (oldTotalStar + 2);
                yield return StartCoroutine(RewardStar(oldTotalStar + 2));
            }

            if (bonusStar > 2)
            {
                mainStar.color = Color.white;
                MoveReward(1, true);
                yield return StartCoroutine(MoveStarToLeft(oldStar + 1));
                MoveReward(1, true);
                yield return StartCoroutine(MoveStarToTop(oldStar + 3));
                m_totalstar.text = "x " + (oldTotalStar + 3);
                yield return StartCoroutine(RewardStar(oldTotalStar + 3));
            }
        }

        yield return 0;
        // Set only after every animation above has finished.
        Data_Manager.Instance.isResultEnd = true;
    }

    /// <summary>
    /// Lays out a 9-slot strip around curTotalStar. For reward icons, slot i stands for total
    /// curTotalStar - 3 + i. Icons show only in slots 4 to 8, whose totals lie above the current
    /// one, and only where that total is a positive multiple of STAR_INTERVAL. Star images are
    /// enabled where curTotalStar - 4 + i &gt;= 0, so with a current total of 2, slots 0 and 1 stay
    /// hidden. mainRewardOff hides the icon in slot 4.
    /// </summary>
    void MoveReward (int addStar, bool mainRewardOff = false)
    {
        int curTotalStar = oldTotalStar + addStar;
        for (int i = 0; i < 9; i++)
        {
            if ((curTotalStar - 3 + i) % Data_Manager.STAR_INTERVAL == 0 && curTotalStar - 3 + i > 0 && curTotalStar - 3 + i > curTotalStar)
                rewardIcons[i].SetActive(true);
            else
                rewardIcons[i].SetActive(false);

            if (curTotalStar - 4 + i >= 0)
                rewardStars[i].enabled = true;
            else
                rewardStars[i].enabled = false;
        }
        if (mainRewardOff)
            rewardIcons[4].SetActive(false);
        
    }

    /// <summary>
    /// Hides moveStar[idx], the star that MoveStarToTop(idx + 1) just flew up, and triggers the
    /// bonus star's move.
    /// </summary>
    IEnumerator MoveStarToLeft(int idx)
    {
        bonusStarAnim.SetTrigger("move");
        moveStar[idx].enabled = false;
        yield return 0;
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// idx is the one-based star position. It selects moveStar[idx - 1] and the trigger "move" +
    /// idx, then waits for that animator's "End" state.
    /// </summary>
    IEnumerator MoveStarToTop(int idx)
    {
        moveStar[idx-1].enabled = true;
        moveStarAnim[idx-1].SetTrigger("move" + idx);
        yield return 0;
        yield return new WaitUntil(() => moveStarAnim[idx-1].GetCurrentAnimatorStateInfo(0).IsName("End"));
    }

    IEnumerator RewardStar(int curTotalStar)
    {
        // 스타 개수 갱신
        UpdateRandomBox(curTotalStar);

        // 스타 개수가 STAR_INTERVAL의 배수일때만 코인 증정 이펙트
        if (curTotalStar % Data_Manager.STAR_INTERVAL == 0)
        {
            rewardIcons[5].SetActive(false);
            rewardIcons[4].SetActive(false);
            rewardCoin1000Anim.gameObject.SetActive(true);
            rewardCoin1000Anim.SetTrigger("move");
            yield return 0;
            yield return new WaitUntil(() => rewardCoin1000Anim.GetCurrentAnimatorStateInfo(0).IsName("End"));
            rewardCoin1000Anim.gameObject.SetActive(false);
            Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.STARGOLDBONUS, m_gold.transform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);
        }
    }

    public void OpenRandomBox()
    {
        // Uses the current PlayerData total, so the box opens only with at least one full interval
        // of unspent stars.
        int unspentStar = PlayerData.instance.totalStar - PlayerData.instance.usedStar;
        int boxCount = unspentStar / Data_Manager.STAR_INTERVAL;
        if (boxCount > 0)
        {       
            Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
            randomboxOpend = true;
            Data_Manager.Instance.m_Button_Manager.m_RandomGiftPopup.SetActive(true);
        }
    }

    /// <summary>
    /// Counts up in steps of 21 every 0.01 seconds, and the last line corrects any overshoot. A
    /// score of 50 shows 21, 42, 63 and then 50.
    /// </summary>
    private IEnumerator ScoreAnimation(int score)
    {
        int currentScore = 0;
        while (currentScore < score)
        {
            currentScore += 21;
            m_score.text = currentScore + string.Empty;
            yield return new WaitForSeconds(0.01f);
        }
        m_score.text = score + string.Empty;
    }

    public void OpenDailyReward()
    {
        dailyButton.gameObject.SetActive(false);
        Data_Manager.Instance.CheckDailyReward();
    }

    public void GotoMain()
    {
        if (Data_Manager.isSceneLoading) return;
        Data_Manager.isSceneLoading = true;
        Data_Manager.Instance.m_Sound_Manager.SetStop(true);
        var playTime = PlayerPrefs.GetInt("TotalPlayTime", 0);
        bool removeAds = PlayerPrefs.GetInt("RemoveAds", 0) == 1;
        // Here the ad only needs play time above 4, without the every-third rule used by GotoNext
        // and GotoRetry.
        bool showAds = playTime > 4;

        if (ShowRating(Data_Manager.Instance.m_Button_Manager.Button_MainMenu))
        {
            gameObject.SetActive(false);
            Data_Manager.isSceneLoading = false;
        }        
        else
        {
            if (Ads_Manager.Instance().IsInterstitialLoaded() && !removeAds && showAds)
            {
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

    public void GotoNext()
    {
        if (Data_Manager.isSceneLoading) return;
        Data_Manager.isSceneLoading = true;
        Data_Manager.Instance.m_Sound_Manager.SetStop(true);
        var playTime = PlayerPrefs.GetInt("TotalPlayTime", 0);
        bool removeAds = PlayerPrefs.GetInt("RemoveAds", 0) == 1;
        // An ad is due on play times 5, 8, 11 and so on.
        bool showAds = playTime > 4 && (playTime - 5) % 3 == 0;

        if (ShowRating(Data_Manager.Instance.m_Button_Manager.Button_Next))
        {
            Data_Manager.isSceneLoading = false;
            gameObject.SetActive(false);
        }        
        else
        {
            if (showAds && Ads_Manager.Instance().IsInterstitialLoaded() && !removeAds)
            {
                Ads_Manager.Instance().OnInterstitialAdClose = () =>
                {
                    Ads_Manager.Instance().OnInterstitialAdClose = null;
                    Data_Manager.Instance.m_Button_Manager.Button_Next(true);
                };
                Ads_Manager.Instance().showResultAds();
            }
            else
            {
                Data_Manager.Instance.m_Button_Manager.Button_Next();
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
        bool showAds = playTime > 4 && (playTime - 5) % 3 == 0;

        if (ShowRating(Data_Manager.Instance.m_Button_Manager.Button_Retry))
        {
            Data_Manager.isSceneLoading = false;
            gameObject.SetActive(false);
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

    public bool ShowRandomBox(System.Action<bool> oncomplete)
    {
        // True when this clear crossed an interval boundary, meaning totalStar holds more whole
        // intervals than oldTotalStar, and the box was not already opened here. The callback
        // becomes the popup's onClose.
        if (!randomboxOpend && oldTotalStar / Data_Manager.STAR_INTERVAL < PlayerData.instance.totalStar / Data_Manager.STAR_INTERVAL)
        {
            RandomBoxPopup randomBoxPopup = Data_Manager.Instance.m_Button_Manager.m_RandomGiftPopup.GetComponent<RandomBoxPopup>();
            randomBoxPopup.onClose = oncomplete;
            Data_Manager.Instance.m_Button_Manager.m_RandomGiftPopup.SetActive(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens the rating window only if one is due. Clearing the flag makes a second call in the
    /// same enable return false.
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
