/*
 * Runs the main scene. On load it reads the A/B type and records screen height and DPI once per
 * process. It then sets up analytics and the ad, loader and purchase managers. After that it opens
 * the stage menu, or goes straight into a classic or stage game when a reload asked for it.
 * OnClassic and OnStagePlay share Data_Manager.isSceneLoading as a lock and hand the switch to
 * UILoader.Open, whose callback builds the game view on result 0 and marks the start on result 1.
 * Static fields such as mode, stageNum, isDirectGame and playCount keep their values across scene
 * reloads.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// None is the value before any choice; Start treats None like Classic when a direct game is
/// requested.
/// </summary>
public enum GameMode { None, Classic, StageSelect, Stage };

public class MainSceneScript : MonoBehaviour {

    public GameObject stageContents;
    public GameObject gameScene;
    public GameObject gameSceneUI;
    public GameObject background;
    public RectTransform canvasUI;
    public static int originScreenHeight = -1;        // Screen 의 원래 높이
    public static float canvasUIHeight = -1;   // 계산된 canvasUI 높이

    public TextMeshProUGUI textCoin;
    public GameObject googleAnalytics;

    private static GameMode _mode = GameMode.None;
    public static bool isDirectGame = false;
    public static int stageNum = 0;
    public static string stageFilename;
    public static MainSceneScript Instance;
    public static bool isGameStarted = false;
    public static bool isTypeNormal = true;

    public static int playCount = 0;

    public static GameMode mode
    { 
        get 
        {
            return _mode;
        }

        set 
        {
            _mode = value;
        }
    }
    public static string workingFolder;

    public Camera camGame;
    public Camera camUI;
    public Camera camBG;
    public Camera camEffect;
    public GameObject[] debug_objects;

    public static float dpi;

	void Awake () {
        // Only the exact value "B" gives false; anything else, including null, gives true. The
        // flag picks the analytics suffix and which stage table UIStageItem reads.
        isTypeNormal = Native_Manager.GetTypeAB() == "B" ? false : true;
        // True when no saved player data exists yet; Start sets it back to false after one frame.
        isFirst = !PlayerData.isExistData();

        // -1 means not yet measured, and the field is static. Screen height, DPI and LeanTween
        // setup therefore happen only on the first Awake in the process, and later scene loads
        // keep the first measured height.
        if (originScreenHeight == -1)
        {
            originScreenHeight = Screen.height;

            dpi = GetDPI();

            LeanTween.init();
        }
		
        // Any exception from the analytics setup is swallowed, so the manager initialisation below
        // still runs.
        try
        {
            // Spawns the analytics object only when none exists. The A or B suffix is written to
            // the referenced object before it is cloned, so the clone carries it.
            if (GoogleAnalyticsV4.getInstance() == null)
            {
                if(isTypeNormal)
                    googleAnalytics.GetComponent<GoogleAnalyticsV4>().bundleVersion = Application.version + "A";
                else
                    googleAnalytics.GetComponent<GoogleAnalyticsV4>().bundleVersion = Application.version + "B";

                Instantiate(googleAnalytics);
            }
        }
        catch
        {
        }

        Loom loom = Loom.Current;

        Ads_Manager.Instance().Init();
        UILoader.instance.Init();

        // Set in Awake so that UIStageItem clicks can reach OnStagePlay through Instance.
        Instance = this;
        isGameStarted = false;
        InApp_Manager.Instance.Init();

        stageContents.SetActive(false);
    }

    [System.NonSerialized]
    public bool isFirst;

    IEnumerator Start()
    {
        // 앱이 종료되어도 로컬 푸시가 나오므로 실행 시 전부 취소시켜줌
        LocalNotification.CancelNotification(0);
        LocalNotification.CancelNotification(1);
        LocalNotification.CancelNotification(2);
        LocalNotification.CancelNotification(3);
        
        // Missing keys default to 1, so music and sound effects start switched on.
        Data_Manager.Instance.isBGMOn = PlayerPrefs.GetInt("BGM_STATE", 1) == 1 ? true : false;
        Data_Manager.Instance.isSFXOn = PlayerPrefs.GetInt("SFX_STATE", 1) == 1 ? true : false;

        // Resumes on the next frame before hiding the five-move warning; OnStagePlay turns it back
        // on for stage games.
        yield return 0;
        Data_Manager.Instance.m_WarningMove5.gameObject.SetActive(false);

        if (isFirst)
        {
            isFirst = false;
        }

        // Runs before any game is entered so that canvasUIHeight is current for
        // CalculateBannerHeight.
        UpdateAdsHeight();

        // Clears the lock left set by the game that triggered the reload; while it stays true,
        // OnClassic and OnStagePlay return at once.
        Data_Manager.isSceneLoading = false;

        // isDirectGame and mode are static, so they carry over a reload. The flag is cleared here
        // so it applies once, and mode None or Classic (a classic retry) opens classic.
        if (isDirectGame)
        {
            isDirectGame = false;
            if (mode == GameMode.None || mode == GameMode.Classic)
            {
                Data_Manager.GA_LOG_SCREEN("classic");
                OnClassic();
            }
            else if (mode == GameMode.Stage)
            {
                OnStagePlay(stageNum);
            }
            else if (mode == GameMode.StageSelect)
            {
                Data_Manager.GA_LOG_SCREEN("mainscreen");
                OnStage();
            }
        }
        else
        {
            Data_Manager.GA_LOG_SCREEN("mainscreen");
            // Menu path; stageContents is shown again here because Awake hid it.
            OnStage();
            stageContents.SetActive(true);
        }

        int coin = PlayerData.instance.Coin;
        textCoin.text = coin + string.Empty;

        // playCount is static and incremented below, so the loader is closed only on the first
        // Start of the process.
        if (playCount == 0)
        {
            UILoader.Close();
        }

        playCount++;
        Application.targetFrameRate = 60;
    } 

    /// <summary>
    /// Reads the RemoveAds flag, where a missing key means 0 and ads on. It then sets gameSceneUI's
    /// bottom inset to the banner height, or to 0 with the banner hidden. canvasUIHeight is
    /// refreshed first because CalculateBannerHeight reads it.
    /// </summary>
    public void UpdateAdsHeight()
    {
        bool isRemoveAds = PlayerPrefs.GetInt("RemoveAds", 0) == 1 ? true : false;

        RectTransform uiRect = gameSceneUI.GetComponent<RectTransform>();
        canvasUIHeight = canvasUI.sizeDelta.y;

        if (isRemoveAds == false)
        {
            // 광고 제거 X
            uiRect.offsetMin = new Vector2(0, CalculateBannerHeight());
            uiRect.offsetMax = new Vector2(0, 0);
        }
        else
        {
            // 광고 제거 O
            uiRect.offsetMin = new Vector2(0, 0);
            uiRect.offsetMax = new Vector2(0, 0);
            Ads_Manager.Instance().HideBannerView();
        }
    }

    /// <summary>
    /// Started by name from OnStage. After one frame it resets the main volume and sound manager.
    /// It then plays the chosen slot's music when selectedBgm is above -1, as MyBGMSettingPopup
    /// sets it, or else the default main track.
    /// </summary>
    public IEnumerator MainMusic()
    {
        yield return 0f;
        Data_Manager.Instance.SetMainBGMVolume();
        Data_Manager.Instance.m_Sound_Manager.Init();
        if (PlayerData.instance.selectedBgm > -1)
        {
            Data_Manager.Instance.Cell_Count = PlayerData.instance.slots[PlayerData.instance.selectedBgm].bgmData;
            Data_Manager.Instance.m_Sound_Manager.ChangeSet((SOUND_SET)PlayerData.instance.slots[PlayerData.instance.selectedBgm].musicSet);
            Data_Manager.Instance.m_Sound_Manager.StartAudioAnyway();
        }
        else
        {
            Data_Manager.Instance.m_Sound_Manager.m_MainBGM.Play();
        }
    }

    public void StopMainMusic()
    {
        Data_Manager.Instance.m_Sound_Manager.StopAllMusic();
        Data_Manager.Instance.m_Sound_Manager.m_MainBGM.Stop();
    }

    public void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Ignores the call while a load is in progress. The lock is cleared only when the loader
    /// callback reports 1, or by the next Start.
    /// </summary>
    public void OnClassic()
    {
        if (Data_Manager.isSceneLoading)
        {
            return;
        }

        Data_Manager.isSceneLoading = true;
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);

        // Result 0 swaps the menu for the game view and initialises the managers; result 1 marks
        // the game as started and releases the lock.
        UILoader.Open((result) => {
            if (result == 0)
            {
                Data_Manager.isSceneLoading = true;

                Ads_Manager.Instance().ShowBannerView();

                // Stored in the static mode so that a reload with isDirectGame reopens classic.
                mode = GameMode.Classic;

                stageContents.SetActive(false);
                gameScene.SetActive(true);
                gameSceneUI.SetActive(true);
                background.SetActive(false);
                camGame.enabled = true;
                camEffect.enabled = true;

                StopMainMusic();
                Data_Manager.Instance.m_BGPanel_Manager.Init();

                Data_Manager.Instance.Init();
                Data_Manager.Instance.m_Button_Manager.Init();
                Data_Manager.Instance.m_Sound_Manager.ChangeAlbumTitle((int)Data_Manager.Instance.m_Current_Sound_Set);
                Data_Manager.Instance.m_Game_Manager.Init();
            }
            else if (result == 1)
            {
                isGameStarted = true;
                Data_Manager.isSceneLoading = false;

                Data_Manager.GA_Event_Classic();
            }
        });
    }

    /// <summary>
    /// Counts each menu entry in PlayerPrefs and reports it, then restarts menu music. It sets mode
    /// so a reload reopens the menu and clears stageFilename. Unlike the game entry points, it
    /// takes no load lock.
    /// </summary>
    public void OnStage()
    {
        int nowCount = PlayerPrefs.GetInt("MainMenuCount", 0);
        nowCount++;
        PlayerPrefs.SetInt("MainMenuCount", nowCount);

        Data_Manager.GA_Event_MainCount(nowCount);

        StartCoroutine("MainMusic");
        mode = GameMode.StageSelect;
        stageFilename = null;
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        Data_Manager.Instance.CheckDailyReward();
        stageContents.SetActive(true);
    }

    public void OnStagePlay(int idx)
    {
        if (Data_Manager.isSceneLoading)
            return;

        Data_Manager.isSceneLoading = true;
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);

        // idx is zero-based and padded to five digits, so idx 0 logs "Stage_00001".
        Data_Manager.GA_LOG_SCREEN("Stage_" + string.Format("{0:D5}", idx + 1));
        UILoader.Open((result) => {
            if (result == 0)
            {
                Data_Manager.isSceneLoading = true;

                Ads_Manager.Instance().ShowBannerView();

                mode = GameMode.Stage;
                // Kept static so that a direct reload replays this stage and UIStageInfo can look
                // up its score.
                stageNum = idx;

                stageContents.SetActive(false);
                gameScene.SetActive(true);
                background.SetActive(false);
                camGame.enabled = true;
                camEffect.enabled = true;
                Data_Manager.Instance.m_WarningMove5.gameObject.SetActive(true);

                StopMainMusic();
                
                ScoreData stageData = PlayerData.instance.GetScore(idx);
                // The failure count sets the level: 0 to 2 failures give 0, 3 or 4 give 1, 5 or
                // more give 2. UIStageInfo labels these HARD, NORMAL and EASY; for example,
                // failCount 4 gives 1.
                Data_Manager.Instance.stageLevel = 0;
                if (stageData.failCount >= 5)
                {
                    Data_Manager.Instance.stageLevel = 2;
                }
                else if (stageData.failCount >= 3)
                {
                    Data_Manager.Instance.stageLevel = 1;
                }

                stageData.playCount++;
                Data_Manager.GA_Event_PlayCount(stageData.playCount);
                Data_Manager.Instance.LoadStageData();
                Data_Manager.Instance.m_BGPanel_Manager.Init();

                Data_Manager.Instance.Init();

                Data_Manager.Instance.m_Sound_Manager.ChangeSet((SOUND_SET)Data_Manager.Instance.m_StageData.musicNumber);
                Data_Manager.Instance.m_Sound_Manager.ChangeAlbumTitle(Data_Manager.Instance.m_StageData.musicNumber);

                Data_Manager.Instance.m_Button_Manager.Init();
                Data_Manager.Instance.m_Game_Manager.Init();

                gameSceneUI.SetActive(true);
            }
            else if(result == 1)
            {
                isGameStarted = true;
                // The start time is recorded only when the loader reports 1, together with
                // releasing the lock.
                Data_Manager.Instance.stageStartTime = Time.time;
                Data_Manager.isSceneLoading = false;
            }
        });
    }



    public void OnBackToMainMenu()
    {
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        // Hides only the stage list; mode and music are left as they are.
        stageContents.SetActive(false);
    }

    /// <summary>
    /// Loading another scene destroys this object, and OnDestroy then clears Instance.
    /// </summary>
    public void OnMapEditor()
    {
        SceneManager.LoadScene("MapEditor");
    }

    public static float GetDPI()
    {
        return Screen.dpi;
    }

    /// <summary>
    /// Measures the screen in units of 160 dpi and picks 32, 50 or 90 of those units, then scales
    /// to canvas pixels. Example: 1920 px at 480 dpi gives 640 units, so the middle branch applies
    /// and 50*3 = 150 px. With a canvas height of 1280 the ratio is 0.667, giving 100.
    /// </summary>
    public static int CalculateBannerHeight()
    {
        int bannerHeight = 0;

        // If Screen.dpi is 0, screenDp becomes infinite and the last branch multiplies by 0, so
        // the height is 0.
        float screenDp = originScreenHeight / (dpi / 160);
        float ratio = canvasUIHeight / originScreenHeight;

        if (screenDp <= 400)
        {
            bannerHeight = Mathf.RoundToInt((32 * (dpi / 160)) * ratio);
        }
        else if (screenDp <= 720)
        {
            bannerHeight = Mathf.RoundToInt((50 * (dpi / 160)) * ratio);
        }
        else
        {
            bannerHeight = Mathf.RoundToInt((90 * (dpi / 160)) * ratio);
        }

        return bannerHeight;
    }
}
