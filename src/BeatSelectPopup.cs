/*
 * Drives the music picker popup and a game-scene title label, with a behavior chosen by the
 * object's name. The picker builds a per-beat ownership list and waits for its open animation to
 * end before showing a snapping scroll view. Each snap previews a beat and picks a Select, Get or
 * Purchase button, and Button_Select saves the choice to PlayerPrefs SELECTED_BEAT. Closing
 * restores the beat that was saved before the popup opened. The title-label mode instead counts
 * views in PlayerPrefs to time a beat-change guide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using StartHUD;
using ScrollUtil;

public class BeatSelectPopup : MonoBehaviour {
    private List<bool> PurchaseInfoList = new List<bool>();
    private SOUND_SET currentBeat;
    private SOUND_SET lastBeat;
    private SOUND_SET OriginBeat;
    /// <summary>
    /// A stored selection beyond SET_E is reset to SET_A in PlayerPrefs before being published to
    /// Data_Manager; otherwise the stored value is used as it is.
    /// </summary>
    private void Awake() {
        SOUND_SET selected = (SOUND_SET)PlayerPrefs.GetInt("SELECTED_BEAT", 0);
        if((int)selected > (int)SOUND_SET.SET_E) {
            PlayerPrefs.SetInt("SELECTED_BEAT", (int)SOUND_SET.SET_A);
            Data_Manager.Instance.m_Current_Sound_Set = currentBeat = SOUND_SET.SET_A;
        }
        else {
            Data_Manager.Instance.m_Current_Sound_Set = currentBeat = selected;
        }
    }
    /// <summary>
    /// Clears the shared purchase-complete callback that Button_Purchase sets, once the popup is
    /// disabled.
    /// </summary>
    private void OnDisable() {
        InApp_Manager.OnComplete = null;
    }

    public TextMeshProUGUI m_AlbumTitle;
    public Image m_AlbumCover;
    public TextMeshProUGUI m_ButtenSelect_Label;
    public GameObject m_Button_Select;
    public GameObject m_Button_Purchase;
    public GameObject m_Button_Get;
    public GameObject m_Button_Get_off;
    public TextMeshProUGUI m_Button_Purchase_txt;
    public TextMeshProUGUI m_GameSceneAlbumTitle;

    /// <summary>
    /// Filled in OnEnable and indexed by beat value: albumTitle holds the localization key for each
    /// beat's title.
    /// </summary>
    private string[] albumTitle;

    /// <summary>
    /// Filled in OnEnable and indexed by beat value: the in-app item bought by Button_Purchase for
    /// that beat.
    /// </summary>
    private INAPPITEM[] storeKey;

    public Sprite[] albumCover;

    public Sound_Manager m_SoundManager;

    public Animator animator;

    private void OnEnable() {
        btnSelect.SetActive(false);
        albumTitle = new string[] {
            "MUSIC_03",
            "MUSIC_04",
            "MUSIC_05",
            "MUSIC_06",
            "MUSIC_07"
        };
        storeKey = new INAPPITEM[] {
            INAPPITEM.MUSIC_2,
            INAPPITEM.MUSIC_2,
            INAPPITEM.MUSIC_3,
            INAPPITEM.MUSIC_4,
            INAPPITEM.MUSIC_5
        };
        
        // The object named Beat_Select only sets the album title and drives the guide counter; any
        // other object rebuilds the ownership list used by the picker.
        if(transform.name == "Beat_Select") {
            m_GameSceneAlbumTitle.text = Lean.Localization.LeanLocalization.GetTranslation(albumTitle[PlayerPrefs.GetInt("SELECTED_BEAT", 0)]).Text;
            int count = PlayerPrefs.GetInt("BeatChangeGuideCount", 0);
            // A guide count of 0 shows the guide at once, which raises the count to 1; a count of
            // exactly 4 starts the 30-second timer in CheckTime.
            if (count == 0) {
                Show_Beat_Change_Guide();
                StartCoroutine(CheckShowTime());
            }

            else if (count == 4) {
                StartCoroutine(CheckTime());
            }
        }
        else {
            PurchaseInfoList.Clear();
            lastBeat = SOUND_SET.SET_E;
            currentBeat = OriginBeat = (SOUND_SET)PlayerPrefs.GetInt("SELECTED_BEAT", 0);
            // One ownership flag per beat from 0 to SET_E: beat 0 is always owned, and beat i is
            // owned when PlayerData holds the music item ALBUM_(i+1), e.g. beat 2 checks ALBUM_3.
            for (int i = 0; i < ((int)lastBeat + 1); i++) {
                if(i == 0) {
                    PurchaseInfoList.Add(true);
                    continue;
                }

                string key = "ALBUM_" + (i + 1);

                PurchaseInfoList.Add(PlayerData.instance.CheckMusicItem(key));
            }
        }
        // The scroll view stays hidden until ScrollReload sees the open animation reach End.
        scrollView.SetActive(false);
        StartCoroutine(ScrollReload());
    }

    public GameObject scrollView;
    public ScrollUtil.ScrollSnap scrollSnap;

    /// <summary>
    /// Waits two frames, then until the base layer is in End, then one more frame, before showing
    /// the scroll view and centring it on the saved beat.
    /// </summary>
    public IEnumerator ScrollReload() {
        yield return 0;
        yield return 0;

        while(!animator.GetCurrentAnimatorStateInfo(0).IsName("End")) {
            yield return 0;
        }

        yield return 0;

        scrollView.SetActive(true);
        // Removing earlier listeners first keeps a reopened popup from calling OnSelected more
        // than once per snap.
        scrollSnap.onLerpComplete.RemoveAllListeners();
        scrollSnap.onLerpComplete.AddListener(() => {
            OnSelected(scrollSnap.CurrentIndex);
        });
        btnSelect.SetActive(true);
        // Walks the five positions from the current start until one, taken modulo 5, equals the
        // saved beat, and passes that offset to MoveToIndex; e.g. startIdx 3 and OriginBeat value
        // 0 check i 3, 4, 5 and stop at offset 2.
        int startIdx = scrollSnap.actualIndex - scrollSnap.cellIndex;
        int offset = 0;

        for (int i = startIdx; i < startIdx + 5; i++) {
            if((i % 5) == (int)OriginBeat) {
                scrollSnap.MoveToIndex(offset);
                break;
            }
            offset++;
            
        }

        SetAlbumImage(OriginBeat);
    }

    [ContextMenu("testmove")]
    public void TESTMOVE() {
        scrollSnap.MoveToIndex(4);
    }

    [ContextMenu("testmove2")]
    public void TESTMOVE2() {
        scrollSnap.MoveToIndex((int)OriginBeat);
    }



    /// <summary>
    /// Runs after each snap and previews the beat at the snapped index: it switches the sound set
    /// and refreshes the buttons without saving anything.
    /// </summary>
    public void OnSelected(int idx) {        
        Data_Manager.Instance.m_Current_Sound_Set = currentBeat = (SOUND_SET)idx;
        SetBeat(currentBeat);    
        SetAlbumImage(currentBeat);
    }

    /// <summary>
    /// Every 5 seconds adds 5 to a saved seconds counter, so time adds up across sessions. At 30
    /// the guide count rises here and again inside Show_Beat_Change_Guide, e.g. from 4 to 6.
    /// </summary>
    private IEnumerator CheckTime() {
        while (true) {
            yield return new WaitForSeconds(5f);
            int time = PlayerPrefs.GetInt("Beat_Change_Guide_Time", 0);            
            PlayerPrefs.SetInt("Beat_Change_Guide_Time", time+5);
            if(time+5 >= 30) {                
                PlayerPrefs.SetInt("BeatChangeGuideCount", PlayerPrefs.GetInt("BeatChangeGuideCount", 0) + 1);
                Show_Beat_Change_Guide();
                break;
            }
        }
    }

    private IEnumerator CheckShowTime() {
        int elapsed = 0;
        while (true) {
            yield return new WaitForSeconds(5f);
            elapsed += 5;            
            if (elapsed >= 30) {
            }
        }

    }

    /// <summary>
    /// Only advances the saved guide counter by one.
    /// </summary>
    private void Show_Beat_Change_Guide() {
        PlayerPrefs.SetInt("BeatChangeGuideCount", PlayerPrefs.GetInt("BeatChangeGuideCount", 0) + 1);
    }

    private void Show_Beat_Get_Guide() {
    }

    /// <summary>
    /// Owned beats show Select, labeled MUSIC_08 for the beat saved when the popup opened and
    /// MUSIC_02 otherwise. Unowned SET_B and SET_C show Get once the saved piece count reaches the
    /// amount in gameSettingDict, and a disabled Get below that. Other unowned beats show Purchase
    /// with the store price.
    /// </summary>
    private void SetAlbumImage(SOUND_SET select) {
        
        if (PurchaseInfoList[(int)select]) {
            m_Button_Select.SetActive(true);
            m_Button_Purchase.SetActive(false);
            m_Button_Get.SetActive(false);
            m_Button_Get_off.SetActive(false);
            if (OriginBeat == select) {
                m_ButtenSelect_Label.text = Lean.Localization.LeanLocalization.GetTranslation("MUSIC_08").Text;
            }
            else {
                m_ButtenSelect_Label.text = Lean.Localization.LeanLocalization.GetTranslation("MUSIC_02").Text;
            }
        }
        else {
            if (select == SOUND_SET.SET_B) {
                m_Button_Select.SetActive(false);
                m_Button_Purchase.SetActive(false);
                if (PlayerData.instance.GetExtraItem("MUSIC_02_PIECE") >= Data_Manager.Instance.gameSettingDict["MUSIC_02_PIECE"]) {
                    m_Button_Get.SetActive(true);
                    m_Button_Get_off.SetActive(false);
                }
                else {
                    m_Button_Get.SetActive(false);
                    m_Button_Get_off.SetActive(true);
                }

            }
            else if(select == SOUND_SET.SET_C) {
                m_Button_Select.SetActive(false);
                m_Button_Purchase.SetActive(false);
                if (PlayerData.instance.GetExtraItem("MUSIC_03_PIECE") >= Data_Manager.Instance.gameSettingDict["MUSIC_03_PIECE"]) {
                    m_Button_Get.SetActive(true);
                    m_Button_Get_off.SetActive(false);
                }
                else {
                    m_Button_Get.SetActive(false);
                    m_Button_Get_off.SetActive(true);
                }
            }
            else {
                m_Button_Select.SetActive(false);
                m_Button_Purchase.SetActive(true);
                m_Button_Get.SetActive(false);
                m_Button_Get_off.SetActive(false);

                // The product id is the beat value plus 5, e.g. beat value 3 gives INAPPITEM value
                // 8; if no product is found the price label keeps its old text.
                INAPPITEM PurchaseID = (INAPPITEM)(int)(select + 5);
                Product item = InApp_Manager.Instance.GetProduct(PurchaseID);
                if(item != null)
                m_Button_Purchase_txt.text = item.metadata.localizedPriceString;
             }
        }        
    }

    private void SetBeat(SOUND_SET select) {
        m_SoundManager.ChangeSet(select);
    }
    

    public void Select_Previous() {
        scrollSnap.SnapToPrev();
    }

    public void Select_Forward() {
        scrollSnap.SnapToNext();
    }

    /// <summary>
    /// Commits the previewed beat: it saves it to SELECTED_BEAT, sets the game-scene album title,
    /// closes the popup and resets the menu state.
    /// </summary>
    public void Button_Select() {
        if (m_ButtenSelect_Label.text == "Playing")
            return;

        if(currentBeat != OriginBeat) {
            m_SoundManager.ChangeSet(currentBeat);
        }
        

        m_GameSceneAlbumTitle.text = Lean.Localization.LeanLocalization.GetTranslation(albumTitle[(int)currentBeat]).Text;

        PlayerPrefs.SetInt("SELECTED_BEAT", (int)currentBeat);
        
        gameObject.SetActive(false);

        Data_Manager.Instance.m_Current_Sound_Set = currentBeat;

        Data_Manager.Instance.state = MENU_STATE.NONE;

        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    /// <summary>
    /// The completion callback captures the beat at the moment of purchase, so scrolling before the
    /// store answers still marks the bought beat as owned and refreshes its buttons.
    /// </summary>
    public void Button_Purchase() {
        int buyID = (int)currentBeat;

        InApp_Manager.OnComplete = () => {
            string key = "ALBUM_" + (buyID + 1);
            PurchaseInfoList[buyID] = true;

            SetAlbumImage((SOUND_SET)buyID);
        };

        InApp_Manager.Instance.BuyProductID(storeKey[(int)currentBeat]);

        return;
    }

    /// <summary>
    /// Unlocks a beat earned with pieces: adds the music item ALBUM_(beat+1) and saves PlayerData
    /// before marking it owned, e.g. beat 1 adds ALBUM_2.
    /// </summary>
    public void Button_Get() {
        int itemID = (int)currentBeat;

        string key = "ALBUM_" + (itemID + 1);
        PlayerData.instance.AddMusicItem(key);
        PlayerData.instance.Save();
        
        PurchaseInfoList[itemID] = true;

        SetAlbumImage((SOUND_SET)itemID);

        return;
    }

    /// <summary>
    /// True while the base layer is in any state other than End.
    /// </summary>
    public bool IsPlaying {
        get {
            return animator.GetCurrentAnimatorStateInfo(0).IsName("End") == true ? false : true;
        }
    }

    public GameObject btnSelect;

    /// <summary>
    /// Ignored while an animation plays. Otherwise it reverts a previewed beat to the saved one and
    /// plays the close trigger, and CloseTransition then deactivates the object.
    /// </summary>
    public void CloseButton() {
        if (IsPlaying == false) {
            scrollView.SetActive(false);
           if(currentBeat != OriginBeat) {
                Data_Manager.Instance.m_Current_Sound_Set = OriginBeat;
                m_SoundManager.ChangeSet(OriginBeat);
            }
            
            animator.SetTrigger("close");
            StartCoroutine(CloseTransition());
            Data_Manager.Instance.state = MENU_STATE.NONE;
        }        
    }

    /// <summary>
    /// Previews SET_B without moving the scroll view or saving the choice.
    /// </summary>
    public void ForceScroll_2() {
        currentBeat = SOUND_SET.SET_B;
        SetBeat(SOUND_SET.SET_B);
        SetAlbumImage(SOUND_SET.SET_B);
    }

    public void StartCheckBeatGetGuideCheck() {
        StartCoroutine("CheckTime1min");
    }

    IEnumerator CheckTime1min() {
        int elapsed = 0;
        while (true) {
            yield return new WaitForSeconds(5f);
            elapsed += 5;
            if (elapsed >= 60) {
                break;
            }
        }
    }

    /// <summary>
    /// Waits one frame so the close trigger can leave the End state before IsPlaying is polled,
    /// then waits for End plus one more frame before deactivating.
    /// </summary>
    IEnumerator CloseTransition() {
        yield return 0;

        while (IsPlaying) {
            yield return 0;
        }

        yield return 0;

        gameObject.SetActive(false);
    }
}
