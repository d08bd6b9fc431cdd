/*
 * Runs the play scene's buttons: popups, sound and notification toggles, board items, continue or
 * give-up after game over, retry and next stage, returning to the menu, sharing, and cloud save
 * and load. Many handlers treat the shared Data_Manager.Instance.state as a lock: they act only
 * from a required state and set a new one, and PopupClose rebuilds it from whichever known window
 * is still active. Item handlers check game over and state, open the item store when the count is
 * short, then spend the item, refresh the mode's top info and call the game manager. Paid and
 * rewarded continues both end in ContinueSuccess, which adds moves or time-bomb turns in stage
 * mode, clears cells when the board is full and reopens play. Scene exits disable the EventSystem
 * and, when the ad rules pass, show an interstitial first and continue from its close callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using UnityEngine.SceneManagement;
using System.Text;
using Lean.Localization;

/// <summary>
/// Init dereferences Data_Manager.Instance, its top info objects and m_MissionClassicBtn, so those
/// must be set before Init is called.
/// </summary>
public class Button_Manager : MonoBehaviour, IInit
{
    /// <summary>
    /// These bind to symbols linked into the native iOS player through the __Internal library name;
    /// on players without those symbols, calling them throws instead of doing nothing.
    /// </summary>
    [DllImport("__Internal", EntryPoint = "showAppStorePage")]
    private static extern void showAppStorePage();
    [DllImport("__Internal", EntryPoint = "canBeShowReview")]
    private static extern bool canBeShowReview();
    [DllImport("__Internal", EntryPoint = "showReview")]
    private static extern void showReview();

    /// <summary>
    /// Popup roots are shown and hidden with SetActive. PopupClose finds still-open windows by
    /// their scene object names, not through these fields.
    /// </summary>
    [Header("POPUP_OBJ")]
    public GameObject m_Menu_Obj;
    public GameObject m_Result_Obj;
    public GameObject m_ResultStage_Obj;
    public GameObject m_Stats_Obj;
    public GameObject m_Help;
    public GameObject m_Store_Obj;
    public GameObject m_MusicCollect_Obj;
    public GameObject m_MyBGMSetting_Obj;
    public GameObject m_MyBGMIngame_Obj;
    public GameObject m_Language_Obj;
    public GameObject m_GooglePlay_Obj;
    public GameObject m_FreeCoin_Window;
    public GameObject m_Item_Help;
    public GameObject m_Mission_Obj;
    public GameObject m_MissionStage_Obj;
    public GameObject m_RewardGiftPopup;
    public GameObject m_RandomGiftPopup;
    public GameObject m_BeatSelect_Obj;
    public GameObject m_ItemUsePopup;
    public GameObject m_StageFailed;
    public GameObject m_PausePopup;
    /// <summary>
    /// The cloud save, cloud load and customer buttons all share this popup, and each handler
    /// assigns the callbacks it needs before calling Open.
    /// </summary>
    public BasicPopup m_BasicPopup;

    [Header("FREE COIN")]
    public GameObject m_FreeCoinStore_Obj;
    public GameObject m_FreeCoin_Obj;

    [Header("MENU BUTTON")]
    public Button m_MissionClassicBtn;

    [Header("ITEM")]
    public BlockCreate_Manager m_BlockCreateManager;
    /// <summary>
    /// m_BG_List is indexed [x, y] across the board size that SetNightMode computes, so it must be
    /// at least that large.
    /// </summary>
    public BGPanel_Manager m_BGPanel_Manager;

    [Header("NIGHT MODE")]
    public GameObject m_BG_NightModeOff;
    public GameObject m_BG_NightModeOn;
    public TMPro.TextMeshProUGUI m_MiddleInfo;
    public SpriteRenderer m_BG1;
    public SpriteRenderer m_BG2;
    public TMPro.TextMeshProUGUI m_BestText;

    [Header("BG SET")]
    public SpriteRenderer m_BG_Left;
    public SpriteRenderer m_BG_Right;
    public SpriteRenderer m_BG_Center;

    [Header("MANAGER")]
    public Touch_Manager m_Touch_Manager = null;
    public Share m_Share;
    public NativeShare m_ShareiOS;
    public WarningEffect_Script m_WarningEffect_Script;

    [Header("SMOKE")]
    public GameObject m_SmokeEffect;
    public EventSystem m_EventSystem;

    private int notificationID1;
    private int notificationID2;
    private int notificationID3;

    public GameObject m_Beat_Get_Guide;
    public GameObject m_Beat_Change_Guide;

    /// <summary>
    /// True from Item_Hammer until the next tap is handled by do_item_hammer or
    /// do_item_hammerBlock, or the popup is cancelled. While it is true,
    /// Data_Manager.Instance.cannotMove is also set.
    /// </summary>
    bool item_hammer_waiting = false;

    void Start()
    {
        // The coroutine is started by name, so StopCoroutine with the same string is the matching
        // way to stop it. It runs whether or not Init has been called.
        StartCoroutine("CheckFreeCoinSimple");
    }

    public void Init()
    {
        if (MainSceneScript.mode == GameMode.Stage)
            Data_Manager.Instance.m_TopInfo_Stage.ItemSetup();
        else
            Data_Manager.Instance.m_TopInfo_Classic.ItemSetup();

        // AddListener adds a listener and does not replace one, so each extra call to Init makes
        // one click call OnMissionButton one more time.
        m_MissionClassicBtn.onClick.AddListener(() => OnMissionButton());

        // Applies the stored audio on/off states to the volumes when play starts.
        SetFirstIcon();
    }

    public void OnMissionButton()
    {
        if (MainSceneScript.mode == GameMode.Stage)
            PopupOpen(m_MissionStage_Obj);
        else
            PopupOpen(m_Mission_Obj);
    }

    /// <summary>
    /// Opens only when the game is not over, no scene is loading and the state is NONE. Only an
    /// object named setting_popup moves the state to MENU, which Button_Language and
    /// Button_MyBGMSetting require. Other popups leave the state at NONE, so further popups can
    /// still open on top of them.
    /// </summary>
    public void PopupOpen(GameObject window)
    {
        if (Data_Manager.Instance.isGameOver)
            return;

        if (Data_Manager.isSceneLoading)
            return;

        if (Data_Manager.Instance.state != MENU_STATE.NONE)
            return;

        if (window.transform.name == "setting_popup")
            Data_Manager.Instance.state = MENU_STATE.MENU;

        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        Data_Manager.Instance.Play_SFX(SFX.MOVE_SOUND);
        window.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the state rather than restoring a saved one. It starts at NONE and each later Find
    /// overrides the earlier one, so when several are active DescriptionWindow wins over
    /// GameOverPopup, and GameOverPopup wins over Result. GameObject.Find sees only active objects,
    /// so hidden windows are not counted.
    /// </summary>
    public void PopupClose(GameObject window)
    {
        Data_Manager.Instance.state = MENU_STATE.NONE;

        if (GameObject.Find("Result")) Data_Manager.Instance.state = MENU_STATE.RESULT;
        if (GameObject.Find("GameOverPopup")) Data_Manager.Instance.state = MENU_STATE.CONTINUE;
        if (GameObject.Find("DescriptionWindow")) Data_Manager.Instance.state = MENU_STATE.STATS;

        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        window.SetActive(false);
    }

    public void ShowLeaderBoard()
    {
        Native_Manager.Instance.ShowLeaderBoard();
    }

    public void ShowAchieveMent()
    {
        Native_Manager.Instance.ShowAchievement();
    }

    /// <summary>
    /// Checks every 8 seconds, 3 before the check and 5 after it. The free-coin buttons stay
    /// visible only while a rewarded video is loaded. The loop never ends on its own and stops only
    /// when the component's coroutines stop.
    /// </summary>
    IEnumerator CheckFreeCoinSimple()
    {
        // Hides the buttons at once, so they stay hidden until the first check three seconds
        // later.
        ResetFreeCoin();
        while (true)
        {
            yield return new WaitForSeconds(3);
            if (!Ads_Manager.Instance().IsRewardVideoLoaded())
            {
                ResetFreeCoin();
            }
            else
            {
                ShowFreeCoin();
            }
            yield return new WaitForSeconds(5);
        }
    }

    IEnumerator CheckFreeCoin()
    {
        while (true)
        {
            yield return new WaitForSeconds(300);

            int lastYear = PlayerPrefs.GetInt("FreeCoinYear", 0);
            int lastMonth = PlayerPrefs.GetInt("FreeCoinMonth", 0);
            int lastDay = PlayerPrefs.GetInt("FreeCoinDay", 0);
            int lastHour = PlayerPrefs.GetInt("FreeCoinHour", 0);
            int lastMinute = PlayerPrefs.GetInt("FreeCoinMinute", 0);

            int currentYear = DateTime.Now.ToLocalTime().Year;
            int currentMonth = DateTime.Now.ToLocalTime().Month;
            int currentDay = DateTime.Now.ToLocalTime().Day;
            int currentHour = DateTime.Now.ToLocalTime().Hour;
            int currentMinute = DateTime.Now.ToLocalTime().Minute;

            if (lastYear == 0)
            {
                PlayerPrefs.SetInt("FreeCoinYear", DateTime.Now.ToLocalTime().Year);
                PlayerPrefs.SetInt("FreeCoinMonth", DateTime.Now.ToLocalTime().Month);
                PlayerPrefs.SetInt("FreeCoinDay", DateTime.Now.ToLocalTime().Day);
                PlayerPrefs.SetInt("FreeCoinHour", DateTime.Now.ToLocalTime().Hour);
                PlayerPrefs.SetInt("FreeCoinMinute", DateTime.Now.ToLocalTime().Minute);
                PlayerPrefs.SetInt("FreeCoinCount", 0);
                SetFreeCoin();
            }
            else
            {
                int lastFull = (lastYear) + (lastMonth * 100) + (lastDay);
                int currentFull = (currentYear) + (currentMonth * 100) + (currentDay);
                int lastFullMin = (lastYear) + (lastMonth * 100) + (lastHour * 60 * lastDay) + (lastHour * 60) + (lastMinute);
                int currentFullMin = (currentYear) + (currentMonth * 100) + (currentHour * 60 * currentDay) + (currentHour * 60) + (currentMinute);

                if (currentFull > lastFull)
                {
                    PlayerPrefs.SetInt("FreeCoinCount", 0);

                    if (currentFullMin >= lastFullMin + 5)
                    {
                        SetFreeCoin();
                    }
                    else
                    {
                        ResetFreeCoin();
                    }
                }
                else
                {
                    if (currentFullMin >= lastFullMin + 5)
                    {
                        SetFreeCoin();
                    }
                    else
                    {
                        ResetFreeCoin();
                    }
                }
            }
            yield return new WaitForSeconds(20);
        }
    }

    void SetFreeCoin()
    {
        m_FreeCoinStore_Obj.SetActive(false);
        m_FreeCoin_Obj.SetActive(false);

        Invoke("ShowFreeCoin", 5.0f);
    }

    /// <summary>
    /// Shown only by the polling loop, when a rewarded video is loaded.
    /// </summary>
    void ShowFreeCoin()
    {
        m_FreeCoinStore_Obj.SetActive(true);
        m_FreeCoin_Obj.SetActive(true);
    }

    void ResetFreeCoin()
    {
        m_FreeCoinStore_Obj.SetActive(false);
        m_FreeCoin_Obj.SetActive(false);
    }

    /// <summary>
    /// Returns while a video is already playing, so a second tap cannot replace the reward callback
    /// during playback. The reward is paid in OnRewardVideoSucess, which is assigned before
    /// ShowVideoAds so it is ready when the ad finishes. The buttons are hidden right away, and the
    /// polling loop shows them again once another video is loaded.
    /// </summary>
    public void GetFreeCoin()
    {
        if (Ads_Manager.Instance().isPlayVideo)
            return;

        Data_Manager.Instance.videoState = VIDEO_STATE.FREECOIN;
        Ads_Manager.Instance().OnRewardVideoSucess = () =>
        {
            int giveCoin = Data_Manager.Instance.gameSettingDict["GOLD_AD_VIDEO"];
            Data_Manager.Instance.AddCoinData(giveCoin);

            // When stageContents is active, the coin gain is animated on the main screen.
            // Otherwise only the coin sound plays and AddCoin gets 0, because AddCoinData has
            // already added the amount.
            if(MainSceneScript.Instance.stageContents.activeInHierarchy)
                Data_Manager.Instance.GetCoinMainScreen(giveCoin, 5);
            else
            {
                Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);
                Data_Manager.Instance.AddCoin(0);
            }

            PopupHelper.Close();
        };
        Ads_Manager.Instance().ShowVideoAds();

        ResetFreeCoin();
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    /// <summary>
    /// Switches BGM_STATE (default 1, meaning on) between 1 and 0 and copies it to the BGM volume
    /// and isBGMOn. Any stored value other than 0 counts as on and is switched to 0.
    /// </summary>
    public void Button_BGM()
    {
        int bgmState = PlayerPrefs.GetInt("BGM_STATE", 1);
        if (bgmState == 0)
        {
            PlayerPrefs.SetInt("BGM_STATE", 1);
            Data_Manager.Instance.AudioBGM.volume = 1;
            Data_Manager.Instance.isBGMOn = true;
        }
        else
        {
            PlayerPrefs.SetInt("BGM_STATE", 0);
            Data_Manager.Instance.AudioBGM.volume = 0;
            Data_Manager.Instance.isBGMOn = false;
        }
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);

        Data_Manager.Instance.SetMainBGMVolume();
    }

    /// <summary>
    /// Works the same way as Button_BGM for SFX_STATE, the effects audio source and isSFXOn, but
    /// without a follow-up volume refresh call.
    /// </summary>
    public void Button_SFX()
    {
        int sfxState = PlayerPrefs.GetInt("SFX_STATE", 1);
        if (sfxState == 0)
        {
            PlayerPrefs.SetInt("SFX_STATE", 1);
            Data_Manager.Instance.Audio.volume = 1;
            Data_Manager.Instance.isSFXOn = true;
        }
        else
        {
            PlayerPrefs.SetInt("SFX_STATE", 0);
            Data_Manager.Instance.Audio.volume = 0;
            Data_Manager.Instance.isSFXOn = false;
        }
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    /// <summary>
    /// Turning notifications off cancels the scheduled notification. Turning them on only stores
    /// the flag and schedules nothing here.
    /// </summary>
    public void Button_Notification()
    {
        int notificationState = PlayerPrefs.GetInt("NOTIFICATION_STATE", 1);
        if (notificationState == 0)
        {
            PlayerPrefs.SetInt("NOTIFICATION_STATE", 1);
        }
        else
        {
            PlayerPrefs.SetInt("NOTIFICATION_STATE", 0);
            NotificationOff();
        }
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    private void NotificationOn()
    {
        NotificationOff();

        string[] pushArray = { "PUSH_01", "PUSH_02", "PUSH_03" };
        int pushIndex = UnityEngine.Random.Range(0, 3);

        string title = LeanLocalization.GetTranslationText("RELEASE_01");
        string message = LeanLocalization.GetTranslationText(pushArray[pushIndex]);

        string lastTime = PlayerPrefs.GetString("NOTIFICATION_TIME", "0");
        DateTime desTime = System.DateTime.FromBinary(long.Parse(lastTime)).AddDays(1);
        DateTime currentTime = System.DateTime.Now;

        if (desTime > currentTime)
        {
            TimeSpan diffTime = desTime - currentTime;

            LocalNotification.SendNotification(0, diffTime, title, message, new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty, null, "default", new LocalNotification.Action[] { });
        }
    }

    /// <summary>
    /// Cancels notification id 0 on the Android and iPhone players; on any other platform nothing
    /// is cancelled.
    /// </summary>
    void NotificationOff()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            LocalNotification.CancelNotification(0);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            LocalNotification.CancelNotification(0);
        }
    }

    /// <summary>
    /// Allowed only in the MENU state, which PopupOpen sets when it opens the setting_popup object.
    /// It then moves the state to LANGUAGE, which blocks other MENU-only buttons until the state
    /// changes again.
    /// </summary>
    public void Button_Language()
    {
        if (Data_Manager.Instance.state != MENU_STATE.MENU)
            return;

        m_Language_Obj.SetActive(true);
        Data_Manager.Instance.state = MENU_STATE.LANGUAGE;
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    /// <summary>
    /// Unlike the store and music buttons, this one and Button_Help open their window without
    /// checking the state.
    /// </summary>
    public void Button_Social()
    {
        Debug.Log("Social Click");

        m_GooglePlay_Obj.SetActive(true);
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    public void Button_Help()
    {
        m_Help.SetActive(true);
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    /// <summary>
    /// Store, music, in-game BGM and beat select open only from NONE, and each sets its own state.
    /// That state blocks PopupOpen and the item buttons until a close resets it.
    /// </summary>
    public void Button_Store()
    {
        if (Data_Manager.Instance.state != MENU_STATE.NONE)
            return;

        m_Store_Obj.SetActive(true);
        Data_Manager.Instance.state = MENU_STATE.STORE;
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    public void Button_Music()
    {
        if (Data_Manager.Instance.state != MENU_STATE.NONE)
            return;

        m_MusicCollect_Obj.SetActive(true);
        Data_Manager.Instance.state = MENU_STATE.COLLECT;
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    public void Button_MyBGMIngame()
    {
        if (Data_Manager.Instance.state != MENU_STATE.NONE)
            return;

        m_MyBGMIngame_Obj.SetActive(true);
        Data_Manager.Instance.state = MENU_STATE.MYBGM_INGAME;
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    public void Button_MyBGMSetting()
    {
        if (Data_Manager.Instance.state != MENU_STATE.MENU)
            return;

        m_MyBGMSetting_Obj.SetActive(true);
        Data_Manager.Instance.state = MENU_STATE.MYBGM_INGAME;
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    public void Button_BeatSelect()
    {
        if (Data_Manager.Instance.state != MENU_STATE.NONE)
            return;

        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);

        Data_Manager.Instance.state = MENU_STATE.BEAT_SELECT;
        m_BeatSelect_Obj.SetActive(true);

        // Stores BeatChangeGuideCount as 5 every time the selector opens, whatever the previous
        // value.
        PlayerPrefs.SetInt("BeatChangeGuideCount", 5);
    }

    /// <summary>
    /// Recolors the two background sprites. If isWarning is set, it resets and then restarts the
    /// warning effect in both modes. Finally it recolors every board cell for the chosen mode.
    /// </summary>
    public void SetNightMode(bool isNightMode)
    {
        if (isNightMode)
        {
            m_BG1.color = new Color32(0x46, 0x4d, 0x5e, 255);
            m_BG2.color = new Color32(0x36, 0x33, 0x3d, 255);

            if (Data_Manager.Instance.isWarning)
            {
                m_WarningEffect_Script.ResetEffect();
                m_WarningEffect_Script.StartEffect();
            }
        }
        else
        {
            m_BG1.color = new Color32(0x48, 0x45, 0x3c, 255);
            m_BG2.color = new Color32(0xe9, 0xe7, 0xdb, 255);

            if (Data_Manager.Instance.isWarning)
            {
                m_WarningEffect_Script.ResetEffect();
                m_WarningEffect_Script.StartEffect();
            }
        }

        // Classic always uses a 4 x 4 board; stage mode reads mapSizeX and mapSizeY, so a 5 x 6
        // map recolors 30 cells.
        int x = 4, y = 4;
        if (MainSceneScript.mode == GameMode.Stage)
        {
            x = Data_Manager.Instance.m_StageData.mapSizeX;
            y = Data_Manager.Instance.m_StageData.mapSizeY;
        }

        for (int i = 0; i < x; i++)
        {
            for (int j = 0; j < y; j++)
            {
                m_BGPanel_Manager.m_BG_List[i, j].SetNightModeColor(isNightMode);
            }
        }
    }

    /// <summary>
    /// Applies stored BGM_STATE and SFX_STATE to the two audio sources. Stored values other than 0
    /// or 1 leave the volume as it is. Unlike the toggle buttons, it does not set isBGMOn or
    /// isSFXOn.
    /// </summary>
    void SetFirstIcon()
    {
        int bgm_state = PlayerPrefs.GetInt("BGM_STATE", 1);
        int sfx_state = PlayerPrefs.GetInt("SFX_STATE", 1);

        if (bgm_state == 1)
        {
            Data_Manager.Instance.AudioBGM.volume = 1;
        }
        else if (bgm_state == 0)
        {
            Data_Manager.Instance.AudioBGM.volume = 0;
        }

        if (sfx_state == 1)
        {
            Data_Manager.Instance.Audio.volume = 1;
        }
        else if (sfx_state == 0)
        {
            Data_Manager.Instance.Audio.volume = 0;
        }
    }

    /// <summary>
    /// Item 4. The item is not spent here: this shows the use popup, arms item_hammer_waiting and
    /// blocks moves until a cell is tapped or the popup is cancelled. During a tutorial the store
    /// check is skipped, so the hammer can be armed with zero items.
    /// </summary>
    public void Item_Hammer()
    {
        if (Data_Manager.Instance.isGameOver)
            return;

        if (Data_Manager.Instance.state != MENU_STATE.NONE)
            return;

        if (PlayerData.instance.GetItemCount(4) < 1 && UITutorial.currentTutorial == null)
        {
            Data_Manager.Instance.ShowItemStorePopup(4);
            return;
        }

        m_ItemUsePopup.SetActive(true);
        item_hammer_waiting = true;
        Data_Manager.Instance.cannotMove = true;
    }

    /// <summary>
    /// Disarms the hammer and hides the popup. cannotMove is cleared one second later through
    /// LeanTween.delayedCall, not at once.
    /// </summary>
    public void cancel_item_hammer()
    {
        m_ItemUsePopup.SetActive(false);
        item_hammer_waiting = false;
        LeanTween.delayedCall(1, () =>
        {
            Data_Manager.Instance.cannotMove = false;
        });
        Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_2);
    }

    /// <summary>
    /// Does nothing unless Item_Hammer armed it. It disarms first, so a null or invalid target
    /// still ends the waiting state without spending the item. The item is spent and the top info
    /// updated only when ItemBomb returns true and no tutorial is running.
    /// </summary>
    public void do_item_hammer(Simulator.SimCell script)
    {
        if(item_hammer_waiting)
        {
            m_ItemUsePopup.SetActive(false);
            item_hammer_waiting = false;
            LeanTween.delayedCall(1, () =>
            {
                Data_Manager.Instance.cannotMove = false;
            });

            if (script != null)
            {
                if (Data_Manager.Instance.m_Game_Manager.ItemBomb(script.position.x, script.position.y))
                {
                    Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);
                    if (UITutorial.currentTutorial == null)
                    {
                        PlayerData.instance.UseItem(4);
                        if (MainSceneScript.mode == GameMode.Classic)
                            Data_Manager.Instance.m_TopInfo_Classic.ItemCountUpdate(4);
                        else
                            Data_Manager.Instance.m_TopInfo_Stage.ItemCountUpdate(4);
                    }
                }
                else
                {
                    Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_2);
                }
            }
            else
            {
                Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_2);
            }
        }
    }

    /// <summary>
    /// The floor version of do_item_hammer: it takes a background cell and calls ItemBombFloor with
    /// that cell's x and y. It dereferences block directly, so the caller must pass a non-null
    /// cell.
    /// </summary>
    public void do_item_hammerBlock(BGPanel_Script block)
    {
        if (item_hammer_waiting)
        {
            m_ItemUsePopup.SetActive(false);
            item_hammer_waiting = false;
            LeanTween.delayedCall(1, () =>
            {
                Data_Manager.Instance.cannotMove = false;
            });

            // Works only on cells with a floor above 0. As in do_item_hammer, no item is taken
            // during a tutorial; this path also records the use in the stage score.
            if (block.floor > 0)
            {
                Data_Manager.Instance.m_Game_Manager.ItemBombFloor(block.x, block.y);
                Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);
                if (UITutorial.currentTutorial == null)
                    PlayerData.instance.UseItem(4);
                if (MainSceneScript.mode == GameMode.Classic)
                    Data_Manager.Instance.m_TopInfo_Classic.ItemCountUpdate(4);
                else
                {
                    Data_Manager.Instance.m_TopInfo_Stage.ItemCountUpdate(4);

                    // itemUseCount is indexed by item number, 4 here. These counts feed the
                    // item-use events sent when the player gives up, retries or returns to the
                    // menu in stage mode.
                    ScoreData scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);
                    scoreData.itemUseCount[4]++;
                }
            }
            else
            {
                Data_Manager.Instance.Play_SFX(SFX.NOTMOVE_2);
            }
        }
    }

    /// <summary>
    /// Item 3. The item is spent before moves are added, and the number added comes from the
    /// ITEM_ADD_MOVE setting. The move counter is refreshed through m_TopInfo_Stage in both modes,
    /// so that object must exist even in classic.
    /// </summary>
    public void Item_AddMove()
    {
        if (Data_Manager.Instance.isGameOver)
            return;

        if (Data_Manager.Instance.state != MENU_STATE.NONE)
            return;

        if (PlayerData.instance.GetItemCount(3) < 1)
        {
            Data_Manager.Instance.ShowItemStorePopup(3);
            return;
        }

        PlayerData.instance.UseItem(3);
        if (MainSceneScript.mode == GameMode.Classic)
            Data_Manager.Instance.m_TopInfo_Classic.ItemCountUpdate(3);
        else
        {
            Data_Manager.Instance.m_TopInfo_Stage.ItemCountUpdate(3);

            ScoreData scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);
            scoreData.itemUseCount[3]++;
        }

        Data_Manager.Instance.m_Game_Manager.ContinueAddMove(Data_Manager.Instance.gameSettingDict["ITEM_ADD_MOVE"]);
        // Shows the total that GetLeftMove reports after the addition.
        Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.UpdateMove(
            Data_Manager.Instance.m_Game_Manager.GetLeftMove());

        Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);
        Data_Manager.Instance.Play_SFX(SFX.MOVE_SOUND);
    }

    /// <summary>
    /// Item 0. Counts are updated and sounds played before ItemShuffle runs, so the shuffle is the
    /// last step.
    /// </summary>
    public void Item_Shuffle()
    {
        if (Data_Manager.Instance.isGameOver)
            return;

        if (Data_Manager.Instance.state != MENU_STATE.NONE)
            return;

        if (PlayerData.instance.GetItemCount(0) < 1)
        {
            Data_Manager.Instance.ShowItemStorePopup(0);
            return;
        }

        PlayerData.instance.UseItem(0);
        if (MainSceneScript.mode == GameMode.Classic)
            Data_Manager.Instance.m_TopInfo_Classic.ItemCountUpdate(0);
        else
        {
            Data_Manager.Instance.m_TopInfo_Stage.ItemCountUpdate(0);

            ScoreData scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);
            scoreData.itemUseCount[0]++;
        }

        Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);
        Data_Manager.Instance.Play_SFX(SFX.MOVE_SOUND);

        Data_Manager.Instance.m_Game_Manager.ItemShuffle();
    }

    /// <summary>
    /// Item 1. It returns without charging when isItem2 is set, when no block of kind 2 exists, or
    /// when only blocks of kind 2 exist. These checks come before the count check, so the store
    /// popup appears only when the item could be used. It does not add to itemUseCount, so stage
    /// item-use events never include items 1 and 2.
    /// </summary>
    public void Item_Genarate_2()
    {
        if (Data_Manager.Instance.isGameOver)
            return;

        if (Data_Manager.Instance.state != MENU_STATE.NONE)
            return;

        if (m_BlockCreateManager.isItem2)
            return;

        if (!Data_Manager.Instance.m_Game_Manager.currentSimulator.ExistBlock(2))
            return;

        if (Data_Manager.Instance.m_Game_Manager.currentSimulator.OnlyExistBlock(2))
            return;

        //패널2존재하는지 체크

        if (PlayerData.instance.GetItemCount(1) < 1)
        {
            Data_Manager.Instance.ShowItemStorePopup(1);
            return;
        }

        int delNum = Data_Manager.Instance.gameSettingDict["ITEM_DEL_2"];

        PlayerData.instance.UseItem(1);
        if (MainSceneScript.mode == GameMode.Classic)
            Data_Manager.Instance.m_TopInfo_Classic.ItemCountUpdate(1);
        else
            Data_Manager.Instance.m_TopInfo_Stage.ItemCountUpdate(1);

        // The warning effect is reset before the blocks are deleted.
        m_WarningEffect_Script.ResetEffect();

        Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);
        Data_Manager.Instance.m_Game_Manager.ItemDeleteBlock(2);
    }

    /// <summary>
    /// Same flow as Item_Genarate_2, for block kind 4, the isItem4 flag and item 2.
    /// </summary>
    public void Item_Genarate_4()
    {
        if (Data_Manager.Instance.isGameOver)
            return;

        if (Data_Manager.Instance.state != MENU_STATE.NONE)
            return;

        if (m_BlockCreateManager.isItem4)
            return;

        if (!Data_Manager.Instance.m_Game_Manager.currentSimulator.ExistBlock(4))
            return;

        if (Data_Manager.Instance.m_Game_Manager.currentSimulator.OnlyExistBlock(4))
            return;
        //패널4존재하는지 체크

        if (PlayerData.instance.GetItemCount(2) < 1)
        {
            Data_Manager.Instance.ShowItemStorePopup(2);
            return;
        }

        PlayerData.instance.UseItem(2);
        if (MainSceneScript.mode == GameMode.Classic)
            Data_Manager.Instance.m_TopInfo_Classic.ItemCountUpdate(2);
        else
            Data_Manager.Instance.m_TopInfo_Stage.ItemCountUpdate(2);

        m_WarningEffect_Script.ResetEffect();

        Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);
        Data_Manager.Instance.m_Game_Manager.ItemDeleteBlock(4);
    }

    void InvokeBombSound()
    {
        Data_Manager.Instance.Play_SFX(SFX.BOMB);
    }

    /// <summary>
    /// Spawns 3 to 6 puffs, since Random.Range with ints excludes the upper bound. Each axis goes
    /// to the negative side only until half the count (rounded down) has been used. For example, 5
    /// puffs allow at most 2 negative on each axis.
    /// </summary>
    void CreateSmokeEffect(Transform trm)
    {
        int effCount = UnityEngine.Random.Range(3, 7);

        int negativeXCount = 0;
        int negativeYCount = 0;

        for (int i = 0; i < effCount; i++)
        {
            float xRange = 0.0f;
            float yRange = 0.0f;

            int rX = UnityEngine.Random.Range(0, 2);
            int rY = UnityEngine.Random.Range(0, 2);

            if (rX == 0 && negativeXCount < (int)((float)effCount * 0.5f))
            {
                xRange = UnityEngine.Random.Range(-1.0f, -0.3f);
                negativeXCount++;
            }
            else
            {
                xRange = UnityEngine.Random.Range(0.3f, 1.0f);
            }

            if (rY == 0 && negativeYCount < (int)((float)effCount * 0.5f))
            {
                yRange = UnityEngine.Random.Range(-1.0f, -0.3f);
                negativeYCount++;
            }
            else
            {
                yRange = UnityEngine.Random.Range(0.3f, 1.0f);
            }

            // Each puff starts at the target's position and gets its offsets through SetDirection.
            // Each offset is between 0.3 and 1 in size on each axis.
            GameObject effect = Instantiate(m_SmokeEffect, trm.position, Quaternion.identity);

            SmokeEffect_Script ses = effect.GetComponent<SmokeEffect_Script>();
            ses.SetDirection(xRange, yRange);
        }
    }

    /// <summary>
    /// Acts only in the CONTINUE state. In stage mode it adds this attempt's play time to the stage
    /// score and saves. It then sends item-use, play-time and continue events, shows the
    /// stage-failed popup and sets FAILED. In classic mode it runs the score animation and opens
    /// the result through Data_Manager.
    /// </summary>
    public void GameOver_GiveUp2(GameObject window)
    {
        if (Data_Manager.Instance.state != MENU_STATE.CONTINUE)
            return;

        window.SetActive(false);

        if (MainSceneScript.mode == GameMode.Stage)
        {
            ScoreData scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);
            // Seconds since the stage began, cut down to whole seconds by the cast; 93.8 seconds
            // adds 93.
            long playTime = (long)(UnityEngine.Time.time - Data_Manager.Instance.stageStartTime);
            scoreData.totalPlayTime += playTime;

            PlayerData.instance.Save();

            Data_Manager.GA_Event_UseItem("Shuffle", scoreData.itemUseCount[0], scoreData.playCount);
            Data_Manager.GA_Event_UseItem("Move", scoreData.itemUseCount[3], scoreData.playCount);
            Data_Manager.GA_Event_UseItem("Hammer", scoreData.itemUseCount[4], scoreData.playCount);

            Data_Manager.GA_Event_PlayTime(scoreData.totalPlayTime);
            Data_Manager.GA_Event_Continue();
            m_StageFailed.SetActive(true);
            Data_Manager.Instance.state = MENU_STATE.FAILED;
            return;
        }

        Data_Manager.Instance.GameOverScoreAnim();
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        Data_Manager.Instance.OpenResult();
    }

    /// <summary>
    /// In stage mode it goes straight to the main menu, without hiding obj and obj2 and without
    /// sending stage events. In classic mode it hides both objects and opens the result.
    /// </summary>
    public void GameOver_GiveUp(GameObject obj, GameObject obj2)
    {
        if (Data_Manager.Instance.state != MENU_STATE.CONTINUE)
            return;

        if (MainSceneScript.mode == GameMode.Stage)
        {
            Button_MainMenu();
            return;
        }

        obj.SetActive(false);
        obj2.SetActive(false);

        Data_Manager.Instance.GameOverScoreAnim();
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        Data_Manager.Instance.OpenResult();
    }

    void OpenResult()
    {
        Data_Manager.Instance.state = MENU_STATE.RESULT;
        m_Result_Obj.SetActive(true);
    }

    /// <summary>
    /// Marked Obsolete in favor of GameOver_Continue2. This path charges coins itself and deletes
    /// panels directly, instead of going through the game manager as ContinueSuccess does.
    /// </summary>
    [Obsolete("Use GameOver_Continue2()")]
    public void GameOver_Continue(GameObject window, GameObject bg)
    {
        gameoverWindow = window;
        gameoverBG = bg;
        if (Data_Manager.Instance.state != MENU_STATE.CONTINUE)
            return;

        int count = Data_Manager.Instance.m_Continue_Count;

        int gold = 0;

        // (count + 11) % 2 is 0 exactly when count is odd. Count 1 gives 12 and takes this branch;
        // count 0 gives 11 and pays GOLD_CONTINUE in the else branch.
        if ((count + 11) % 2 == 0)
        {
            if (Data_Manager.Instance.m_Continue_Count != 0)
            {
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    gold = 0;
                }
                else
                {
                    gold = 0;
                    Data_Manager.Instance.videoState = VIDEO_STATE.CONTINUE;
                    Ads_Manager.Instance().OnRewardVideoSucess = () =>
                    {
                        ContinueSuccess();
                    };
                    Ads_Manager.Instance().ShowVideoAds();
                    return;
                }
            }
            else if (Data_Manager.Instance.m_Continue_Count == 0)
            {
                gold = Data_Manager.Instance.gameSettingDict["GOLD_CONTINUE"];
            }
        }
        else
        {
            gold = Data_Manager.Instance.gameSettingDict["GOLD_CONTINUE"];
        }

        if (Data_Manager.Instance.CheckCoin(gold))
        {
            Data_Manager.Instance.UseCoin(gold);
            Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);
        }
        else
        {
            Data_Manager.Instance.ShowStorePopup();
            return;
        }

        // 앞에서 부터 블록 지우기
        Data_Manager.Instance.state = MENU_STATE.NONE;

        List<Panel_Script> del_List2 = new List<Panel_Script>();

        for (int i = 0; i < m_BlockCreateManager.m_Panel_List.Count; i++)
        {
            del_List2.Add(m_BlockCreateManager.m_Panel_List[i]);
        }

        // Sorted by m_BlockNum in ascending order, so deletion starts with the lowest numbers.
        del_List2.Sort((Panel_Script p1, Panel_Script p2) => p1.m_BlockNum.CompareTo(p2.m_BlockNum));

        int delNum = 0;

        // Each classic continue clears more panels: 3 on the first, 4 on the second, and 5 from
        // the third on.
        if (count == 0)
        {
            delNum = 3;
        }
        else if (count == 1)
        {
            delNum = 4;
        }
        else if (count >= 2)
        {
            delNum = 5;
        }

        bool removeBlocks = true;
        if (MainSceneScript.mode == GameMode.Stage)
        {
            // If the stage ended by running out of moves, no panels are removed. Instead
            // m_dragCount drops by 5 and the counter shows moveLimit minus dragCount. With a limit
            // of 20 and 20 drags, dragCount becomes 15 and 5 is shown.
            if (Data_Manager.Instance.m_isMoveOver)
            {
                removeBlocks = false;
                Data_Manager.Instance.m_isMoveOver = false;
                Data_Manager.Instance.m_dragCount -= 5;
                Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.UpdateMove(
                    Data_Manager.Instance.m_StageData.moveLimitArray[Data_Manager.Instance.stageLevel] - Data_Manager.Instance.m_dragCount);
            }
        }

        if (removeBlocks)
        {
            int x = 4, y = 4;
            if (MainSceneScript.mode == GameMode.Stage)
            {
                x = Data_Manager.Instance.m_StageData.mapSizeX;
                y = Data_Manager.Instance.m_StageData.mapSizeY;
            }

            for (int i = 0; i < delNum; i++)
            {
                // Each round removes the lowest-numbered panel from the list, from every array
                // slot holding it, and from the scene, then drops it so the next one moves to
                // index 0.
                m_BlockCreateManager.m_Panel_List.Remove(del_List2[0]);

                for (int j = 0; j < x; j++)
                {
                    for (int k = 0; k < y; k++)
                    {
                        if (m_BlockCreateManager.m_Panel_Array[j, k] == del_List2[0])
                        {
                            m_BlockCreateManager.m_Panel_Array[j, k] = null;
                        }
                    }
                }

                Destroy(del_List2[0].gameObject);
                del_List2.RemoveAt(0);
            }
        }

        gameoverWindow.SetActive(false);
        gameoverBG.SetActive(false);
        Data_Manager.Instance.isGameOver = false;
        Data_Manager.Instance.m_Continue_Count++;

        m_Touch_Manager.drag_Direction = DRAG_DIRECTION.NONE;
    }

    /// <summary>
    /// Acts only in the CONTINUE state. With isVideo, nothing is charged and the continue is
    /// granted from the rewarded-video callback. Otherwise GOLD_CONTINUE coins are charged; if the
    /// player has too few, the store opens and the game stays over. gameoverWindow is stored before
    /// the state check so ContinueSuccess can hide it later, including from the ad callback.
    /// </summary>
    public void GameOver_Continue2(GameObject window, bool isVideo)
    {
        gameoverWindow = window;
        if (Data_Manager.Instance.state != MENU_STATE.CONTINUE)
            return;

        int count = Data_Manager.Instance.m_Continue_Count;

        int gold = 0;

        if (isVideo)
        {
            gold = 0;
            Data_Manager.Instance.videoState = VIDEO_STATE.CONTINUE;
            Ads_Manager.Instance().OnRewardVideoSucess = () =>
            {
                ContinueSuccess();
            };
            Ads_Manager.Instance().ShowVideoAds();
            return;
        }
        else
        {
            gold = Data_Manager.Instance.gameSettingDict["GOLD_CONTINUE"];
        }

        if (Data_Manager.Instance.CheckCoin(gold))
        {
            Data_Manager.Instance.UseCoin(gold);
            Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);
        }
        else
        {
            Data_Manager.Instance.ShowStorePopup();
            return;
        }
        ContinueSuccess();
    }

    /// <summary>
    /// Both continue paths end here. It sets the state to NONE and extends each stage limit that
    /// ended play: more moves if moves ran out, more time-bomb turns if a bomb ran out, each with
    /// its count-up coroutine. In either mode it removes cells when the board is full. It then
    /// hides the game-over window, clears isGameOver and cannotMove, counts the continue and
    /// restarts audio.
    /// </summary>
    public void ContinueSuccess()
    {
        int count = Data_Manager.Instance.m_Continue_Count;
        Data_Manager.Instance.state = MENU_STATE.NONE;

        // Stage mode always removes 3. Classic removes 3, 4 or 5 for the first, second and later
        // continues, based on m_Continue_Count before the increment below.
        int delNum = 3;
        if (MainSceneScript.mode == GameMode.Classic)
        {
            if (count == 0)
            {
                delNum = 3;
            }
            else if (count == 1)
            {
                delNum = 4;
            }
            else if (count >= 2)
            {
                delNum = 5;
            }
        }

        // This check and the time-bomb check are separate, so a stage that hit both limits at once
        // gets both extensions.
        if (MainSceneScript.mode == GameMode.Stage && Data_Manager.Instance.m_Game_Manager.IsMoveOver())
        {
            Data_Manager.Instance.m_Game_Manager.ContinueAddMove(Data_Manager.Instance.gameSettingDict["CONTINUE_ADD_MOVE"]);
            StartCoroutine(ContinueStageAction());
        }

        if (MainSceneScript.mode == GameMode.Stage && Data_Manager.Instance.m_Game_Manager.IsTimeBombOver())
        {
            Data_Manager.Instance.m_Game_Manager.ContinueAddTimeBomb(Data_Manager.Instance.gameSettingDict["CONTINUE_ADD_TIMEBOMB"]);
            StartCoroutine(ContinueStageTimeBombAction());
        }

        if (Data_Manager.Instance.m_Game_Manager.IsStageCellFull())
        {
            Data_Manager.Instance.m_Game_Manager.ContinueRemoveCell(delNum);
        }

        gameoverWindow.SetActive(false);
        Data_Manager.Instance.isGameOver = false;
        // Incremented after delNum is chosen, so the next classic continue uses the larger count.
        Data_Manager.Instance.m_Continue_Count++;
        m_Touch_Manager.drag_Direction = DRAG_DIRECTION.NONE;

        Data_Manager.Instance.cannotMove = false;
        Data_Manager.Instance.m_Sound_Manager.StartAudioAnyway();
    }

    void RemoveCellContinue(int delNum)
    {
        List<Panel_Script> del_List = new List<Panel_Script>();

        for (int i = 0; i < m_BlockCreateManager.m_Panel_List.Count; i++)
        {
            if (m_BlockCreateManager.m_Panel_List[i].cellType == BlockType.Normal &&
                m_BlockCreateManager.m_Panel_List[i].attrType1 == CellType1.None &&
                m_BlockCreateManager.m_Panel_List[i].attrType2 == CellType2.None &&
                m_BlockCreateManager.m_Panel_List[i].attrType3 == CellType3.None)
                del_List.Add(m_BlockCreateManager.m_Panel_List[i]);
        }

        del_List.Sort((Panel_Script p1, Panel_Script p2) => p1.m_BlockNum.CompareTo(p2.m_BlockNum));

        int x = 4, y = 4;
        if (MainSceneScript.mode == GameMode.Stage)
        {
            x = Data_Manager.Instance.m_StageData.mapSizeX;
            y = Data_Manager.Instance.m_StageData.mapSizeY;
        }

        Loom.QueueOnMainThread(() => { InvokeBombSound(); }, 0.74f);
        delNum = Mathf.Min(del_List.Count - 1, delNum);

        for (int i = 0; i < delNum; i++)
        {
            m_BlockCreateManager.m_Panel_List.Remove(del_List[0]);

            for (int j = 0; j < x; j++)
            {
                for (int k = 0; k < y; k++)
                {
                    if (m_BlockCreateManager.m_Panel_Array[j, k] == del_List[0])
                    {
                        m_BlockCreateManager.m_Panel_Array[j, k] = null;
                    }
                }
            }

            del_List[0].ItemDeleteBlock();
            del_List.RemoveAt(0);
        }
    }

    /// <summary>
    /// Holds isBlokingAction while the move box plays its plus animation. It then counts the
    /// display up from 1 to the moves left, one step every 0.2 seconds with a coin sound, so 5
    /// moves take about one second. The single-frame yield before WaitWhile gives the animator time
    /// to enter the plus state after SetTrigger, so the wait does not end at once.
    /// </summary>
    IEnumerator ContinueStageAction()
    {
        Data_Manager.Instance.isBlokingAction = true;
        Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.moveBoxAnimator.SetTrigger("plus");
        yield return 0;
        yield return new WaitWhile(() => Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.moveBoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("plus"));

        Debug.Log("ContinueStageAction");
        int targetNum = Data_Manager.Instance.m_Game_Manager.GetLeftMove();

        for (int i = 0; i < targetNum; i++)
        {
            Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.UpdateMove(i + 1);
            Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);

            yield return new WaitForSeconds(0.2f);
        }

        Data_Manager.Instance.isBlokingAction = false;
        yield break;
    }

    /// <summary>
    /// For CONTINUE_ADD_TIMEBOMB steps, 0.2 seconds apart, it adds one to every time bomb's counter
    /// and refreshes its display. A setting of 3 raises each bomb by 3 over about 0.6 seconds.
    /// ContinueSuccess passes the same setting to ContinueAddTimeBomb before starting this.
    /// </summary>
    IEnumerator ContinueStageTimeBombAction()
    {
        Data_Manager.Instance.isBlokingAction = true;

        Debug.Log("ContinueStageTimeBombAction");
        int countAdd = Data_Manager.Instance.gameSettingDict["CONTINUE_ADD_TIMEBOMB"];

        for (int i = 0; i < countAdd; i++)
        {
            foreach (var cell in Data_Manager.Instance.m_Game_Manager.panelList)
            {
                if (cell.attrType1 == CellType1.TimeBomb)
                {
                    cell.timeBombCount++;
                    cell.UpdateTimeBomb();
                }
            }
            Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);

            yield return new WaitForSeconds(0.2f);
        }

        Data_Manager.Instance.isBlokingAction = false;
        yield break;
    }

    /// <summary>
    /// Shares the best score only in the RESULT state. Any other state except NONE returns
    /// silently, and NONE only plays the button sound.
    /// </summary>
    public void Button_Share()
    {
        if (Data_Manager.Instance.state != MENU_STATE.NONE)
        {
            if (Data_Manager.Instance.state == MENU_STATE.RESULT)
            {
                ShareBestScore();
            }
            else
            {
                return;
            }
        }

        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    public bool CanBeShowReview()
    {
        return canBeShowReview();
    }

    public void ShowIOSReview()
    {
        showReview();
    }

    /// <summary>
    /// Opens the URL stored in the localized SHARE_04 entry, so the target can differ by language.
    /// </summary>
    public void Button_MoreGame()
    {
        Application.OpenURL(LeanLocalization.GetTranslation("SHARE_04").Text);
    }

    public void Button_Rating()
    {
        Application.OpenURL("http://www.google.com");
    }

    /// <summary>
    /// isSceneLoading is checked and then set, so repeated taps start only one reload; it is not
    /// cleared here. In stage mode, while play is not over, it saves this attempt's play time and
    /// sends stage events before leaving. Input is then disabled. If an interstitial is loaded, ads
    /// are not removed and the play-count rule passes, the ad runs first and the retry happens from
    /// its close callback.
    /// </summary>
    public void Button_RetryAndAdView()
    {
        if (Data_Manager.isSceneLoading)
            return;

        Data_Manager.isSceneLoading = true;

        if (MainSceneScript.mode == GameMode.Stage && !Data_Manager.Instance.isGameOver)
        {
            ScoreData scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);
            long playTime = (long)(UnityEngine.Time.time - Data_Manager.Instance.stageStartTime);
            scoreData.totalPlayTime += playTime;

            PlayerData.instance.Save();

            Data_Manager.GA_Event_UseItem("Shuffle", scoreData.itemUseCount[0], scoreData.playCount);
            Data_Manager.GA_Event_UseItem("Move", scoreData.itemUseCount[3], scoreData.playCount);
            Data_Manager.GA_Event_UseItem("Hammer", scoreData.itemUseCount[4], scoreData.playCount);

            Data_Manager.GA_Event_PlayTime(scoreData.totalPlayTime);
        }

        m_EventSystem.enabled = false;

        int totalTime = PlayerPrefs.GetInt("TotalPlayTime", 0);
        bool removeAds = PlayerPrefs.GetInt("RemoveAds", 0) == 1 ? true : false;

        // An ad shows when TotalPlayTime is 5, 8, 11 and so on: above 4 with (total - 5) divisible
        // by 3. For 8, 3 % 3 is 0, so the ad shows; for 7, the remainder is 2, so it does not.
        bool checkAdviewTime = (totalTime > 4 && (totalTime - 5) % 3 == 0);

        if (Ads_Manager.Instance().IsInterstitialLoaded() && !removeAds && checkAdviewTime)
        {
            Ads_Manager.Instance().OnInterstitialAdClose = () =>
            {
                // The callback clears itself before retrying, so a later interstitial close does
                // not start another reload.
                Ads_Manager.Instance().OnInterstitialAdClose = null;
                Button_Retry(true);
            };
            Ads_Manager.Instance().showResultAds();

        }
        else
        {
            Button_Retry();
        }
    }

    public void Button_Retry()
    {
        Button_Retry(false);
    }

    /// <summary>
    /// Classic mode deletes the saved game before reloading; stage mode keeps its data.
    /// isDirectGame is set before OpenReloadLevel, which is told whether an ad was shown.
    /// </summary>
    public void Button_Retry(bool isAdView)
    {
        m_EventSystem.enabled = false;
        if (MainSceneScript.mode == GameMode.Classic)
        {
            Data_Manager.Instance.DeleteSaveData();
        }
        MainSceneScript.isDirectGame = true;

        UILoader.OpenReloadLevel(isAdView);
    }

    /// <summary>
    /// Opens only from NONE or RESULT: the empty branch lets RESULT through to opening stats, and
    /// any other state returns.
    /// </summary>
    public void Button_Stats(bool Result = false)
    {
        if (Data_Manager.Instance.state != MENU_STATE.NONE)
        {
            if (Data_Manager.Instance.state == MENU_STATE.RESULT)
            {

            }
            else
            {
                return;
            }
        }

        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        Data_Manager.Instance.Play_SFX(SFX.MOVE_SOUND);
        Data_Manager.Instance.state = MENU_STATE.STATS;
        m_Stats_Obj.SetActive(true);
    }

    public void Button_Next()
    {
        Button_Next(false);
    }

    /// <summary>
    /// Stops at the last stage. If MAX_STAGE were 50, stageNum 49 gives 50 &gt;= 50 and nothing
    /// happens. stageNum is raised before the reload, so the reloaded scene sees the next stage.
    /// </summary>
    public void Button_Next(bool isAdview)
    {
        if (MainSceneScript.stageNum + 1 >= Data_Manager.MAX_STAGE)
            return;

        m_EventSystem.enabled = false;
        MainSceneScript.stageNum++;
        MainSceneScript.isDirectGame = true;
        UILoader.OpenReloadLevel(isAdview);
    }

    /// <summary>
    /// Goes to stage select with isDirectGame true and no ad. Button_MainMenu instead sets it
    /// false, saves classic games and hides the banner.
    /// </summary>
    public void Button_MainMenuStage()
    {
        m_EventSystem.enabled = false;
        MainSceneScript.isDirectGame = true;
        MainSceneScript.mode = GameMode.StageSelect;

        UILoader.OpenMainMenu(false);
    }

    /// <summary>
    /// Same as Button_RetryAndAdView, except the ad rule is only TotalPlayTime above 4, so every
    /// exit after that can show an ad.
    /// </summary>
    public void Button_MainMenuAndAdView()
    {
        if (Data_Manager.isSceneLoading)
            return;

        Data_Manager.isSceneLoading = true;

        if (MainSceneScript.mode == GameMode.Stage && !Data_Manager.Instance.isGameOver)
        {
            ScoreData scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);
            long playTime = (long)(UnityEngine.Time.time - Data_Manager.Instance.stageStartTime);
            scoreData.totalPlayTime += playTime;

            PlayerData.instance.Save();

            Data_Manager.GA_Event_UseItem("Shuffle", scoreData.itemUseCount[0], scoreData.playCount);
            Data_Manager.GA_Event_UseItem("Move", scoreData.itemUseCount[3], scoreData.playCount);
            Data_Manager.GA_Event_UseItem("Hammer", scoreData.itemUseCount[4], scoreData.playCount);

            Data_Manager.GA_Event_PlayTime(scoreData.totalPlayTime);
        }

        m_EventSystem.enabled = false;

        int totalTime = PlayerPrefs.GetInt("TotalPlayTime", 0);
        bool removeAds = PlayerPrefs.GetInt("RemoveAds", 0) == 1 ? true : false;

        bool checkAdviewTime = (totalTime > 4);

        if (Ads_Manager.Instance().IsInterstitialLoaded() && !removeAds && checkAdviewTime)
        {
            Ads_Manager.Instance().OnInterstitialAdClose = () =>
            {
                Ads_Manager.Instance().OnInterstitialAdClose = null;
                Button_MainMenu(true);
            };
            Ads_Manager.Instance().showResultAds();

        }
        else
        {
            Button_MainMenu();
        }
    }

    public void Button_MainMenu()
    {
        Button_MainMenu(false);
    }

    /// <summary>
    /// In classic mode, an unfinished game is saved before leaving; a game that is over is not
    /// saved. The banner is hidden before the scene change.
    /// </summary>
    public void Button_MainMenu(bool isAdView)
    {
        m_EventSystem.enabled = false;
        if (MainSceneScript.mode == GameMode.Classic && !Data_Manager.Instance.isGameOver)
            Data_Manager.Instance.SaveGameData();

        Ads_Manager.Instance().HideBannerView();
        MainSceneScript.isDirectGame = false;
        MainSceneScript.mode = GameMode.StageSelect;

        UILoader.OpenMainMenu(isAdView);
    }

    /// <summary>
    /// The index is zero-based: idx 0 loads play/play_bg1 from Resources. If no sprite has that
    /// name, Resources.Load returns null and all three renderers lose their sprite.
    /// </summary>
    public void ChangeBG(int idx)
    {
        Sprite sprite = Resources.Load<Sprite>("play/play_bg" + (idx + 1));

        m_BG_Center.sprite = sprite;
        m_BG_Right.sprite = sprite;
        m_BG_Left.sprite = sprite;
    }

    public void Button_Share_Stats()
    {
        ShareBestScore();
    }

    public void Button_Share_main()
    {
        ShareMain();
    }

    /// <summary>
    /// Shares only on Android; other platforms do nothing. The text is SHARE_01 and SHARE_02 on
    /// separate lines, titled with RELEASE_01.
    /// </summary>
    void ShareMain()
    {
        string ex = LeanLocalization.GetTranslation("SHARE_02").Text;
        string content = LeanLocalization.GetTranslation("SHARE_01").Text;
        string title = LeanLocalization.GetTranslation("RELEASE_01").Text;

        if (Application.platform == RuntimePlatform.Android)
        {
            m_Share.CallShare(title, string.Empty, content + "\n" + ex);
        }
    }

    void ShareBestScore()
    {
        string ex = LeanLocalization.GetTranslation("SHARE_02").Text;

        if (Application.platform == RuntimePlatform.Android)
        {
            string title = "Share Best Score";
            string text = PlayerPrefs.GetInt("HighScore", 0) + "\nBest My Score!!\n" + ex;

            m_Share.CallShare(title, string.Empty, text);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string text = PlayerPrefs.GetInt("HighScore", 0) + "\nBest My Score!!\n" + ex;

            m_ShareiOS.ShareScreenshotWithText(text);
        }
    }

    /// <summary>
    /// 테스트 메서드 스테이지 모두 클리어
    /// </summary>
    public void Button_StageAllClear()
    {
        // Gives three stars to every stage index from 0 to MAX_STAGE - 1, then sets the last stage
        // as the last open level.
        for (int i = 0; i < Data_Manager.MAX_STAGE; i++)
        {
            ScoreData scoreData = PlayerData.instance.GetScore(i);
            scoreData.star = 3;
        }

        PlayerData.instance.Save();

        PlayerData.instance.lastOpenLevel = Data_Manager.MAX_STAGE - 1;

        UILoader.OpenMainMenu(false);
    }

    /// <summary>
    /// 테스트 메서드 스테이지 모두 초기화
    /// </summary>
    public void Button_StageReset()
    {
        // Replaces the score list with an empty one and sets lastOpenLevel to -1 before
        // UpdateLastOpenLevel recomputes it, then saves.
        PlayerData.instance.scoreList = new List<ScoreData>();
        PlayerData.instance.lastOpenLevel = -1;
        PlayerData.instance.UpdateLastOpenLevel();

        PlayerData.instance.Save();

        UILoader.OpenMainMenu(false);
    }

    /// <summary>
    /// 테스트 메서드 금화 받기
    /// </summary>
    public void Button_Gold()
    {
        Data_Manager.Instance.AddCoin(100000);
        Data_Manager.Instance.Play_SFX(SFX.GIFT_SOUND);
    }

    public void Button_Restore()
    {
        InApp_Manager.Instance.RestorePurchase();
    }

    /// <summary>
    /// Saves locally first, then shows the loading indicator and sets both cloud callbacks before
    /// SaveGame, so either result hides the indicator. On success, the Google Play Games metadata
    /// timestamp is stored in SAVETIME and UpdateSaveTime is sent to m_Menu_Obj. SendMessage logs
    /// an error if no component there has that method.
    /// </summary>
    public void Button_GoogleSave()
    {
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        PlayerData.instance.Save();
        Data_Manager.Instance.ShowLoadingIndicator();
        Native_Manager.Instance.OnSaveWorkFail = () =>
        {
            Data_Manager.Instance.HideLoadingIndicator();
            m_BasicPopup.Open(LeanLocalization.GetTranslation("NET_01").Text, BasicPopupType.OK);
        };
        Native_Manager.Instance.OnSaveWorkSuccess = (byte[] data, ISavedGameMetadata game) =>
        {
            Data_Manager.Instance.HideLoadingIndicator();
            PlayerPrefs.SetString("SAVETIME", game.LastModifiedTimestamp.ToString());
            m_Menu_Obj.SendMessage("UpdateSaveTime");
            m_BasicPopup.Open(LeanLocalization.GetTranslation("SAVE_01").Text, BasicPopupType.OK);
        };
        Native_Manager.Instance.SaveGame();
    }

    /// <summary>
    /// Asks for confirmation first. Only Yes sets the load callbacks, starts LoadFromCloud and
    /// closes the question popup. These assignments replace any callbacks left by
    /// Button_GoogleSave.
    /// </summary>
    public void Button_GoogleLoad()
    {
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        m_BasicPopup.OnNo = () =>
        {
            m_BasicPopup.Close();
        };

        m_BasicPopup.OnYes = () =>
        {
            Data_Manager.Instance.ShowLoadingIndicator();
            Native_Manager.Instance.OnSaveWorkFail = () =>
            {
                Data_Manager.Instance.HideLoadingIndicator();
                m_BasicPopup.Open(LeanLocalization.GetTranslation("NET_01").Text, BasicPopupType.OK);
            };
            Native_Manager.Instance.OnSaveWorkSuccess = (byte[] data, ISavedGameMetadata game) =>
            {
                Data_Manager.Instance.HideLoadingIndicator();

                // The reload runs only after the player confirms the popup. The parse below
                // happens first; a parse failure shows the failure message instead, with no reload.
                m_BasicPopup.OnAccept = () =>
                {
                    // Clears the cached PlayerData.instance before loading the New_UI scene, then
                    // checks VIP status.
                    PlayerData.instance = null;
                    SceneManager.LoadScene("New_UI");
                    InApp_Manager.CheckVip();
                };
                m_BasicPopup.Open(LeanLocalization.GetTranslation("LOAD_02").Text, BasicPopupType.OK);
                try
                {
                    // The cloud bytes are decoded as UTF-8 and passed to SaveFromJson. Any
                    // exception switches the popup to the NET_01 message and removes OnAccept, so
                    // confirming it does not reload.
                    PlayerData.SaveFromJson(Encoding.UTF8.GetString(data));
                }
                catch (Exception)
                {
                    Debug.Log("Load Fail");
                    m_BasicPopup.OnAccept = null;
                    m_BasicPopup.Open(LeanLocalization.GetTranslation("NET_01").Text, BasicPopupType.OK);
                }
            };
            Native_Manager.Instance.LoadFromCloud();
            m_BasicPopup.Close();
        };

        m_BasicPopup.Open(LeanLocalization.GetTranslation("LOAD_01").Text, BasicPopupType.YES_NO);
    }

    public void Button_Customer()
    {
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        // OnAccept is reassigned here so confirming only closes the popup, replacing the reload
        // callback that a cloud load may have left.
        m_BasicPopup.OnAccept = () =>
        {
            m_BasicPopup.Close();
        };

        m_BasicPopup.Open(LeanLocalization.GetTranslation("CS_01").Text, BasicPopupType.OK);
    }

    public void Button_PP()
    {
        Application.OpenURL("http://games.publisher.example/en/PrivacyPolicy.html");
    }

    public void Button_TOS()
    {
        Application.OpenURL("http://games.publisher.example/en/TermsOfService.html");
    }

    public void Button_ADC()
    {
        Application.OpenURL("http://games.publisher.example/en/AdvertisingChoices.html");
    }

    /// <summary>
    /// Set by the two continue methods; GameOver_Continue2 sets only gameoverWindow.
    /// ContinueSuccess hides gameoverWindow, so one of those methods must run before it.
    /// </summary>
    private GameObject gameoverWindow = null;
    private GameObject gameoverBG = null;
}
