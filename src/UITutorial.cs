/*
 * Runs tutorial pages in array order, one per TutorialInfomation entry, and each entry's type
 * decides how it advances. Directional steps hand off to the touch manager's filter and completion
 * callback. A touch-zone step waits for a press on its UIMaskTouch. A story step goes through its
 * localized lines, one per full-screen press. Any other type advances on a single full-screen
 * press. CloseAndNext moves to the next entry and disables the object after the last one, and
 * OnDisable then clears the shared touch-manager state and currentTutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using Lean.Localization;

[System.Serializable]
public class TutorialInfomation {
    public int id;
    public GameObject page;
    public TutorialEnum tType;
    public UIMaskTouch touchZone = null;
    public UnityEvent touchZoneClickEvent;
    public TextMeshProUGUI chatBox;
    public string[] storyList;

    
}

public class UITutorial : MonoBehaviour, IPointerDownHandler {
    /// <summary>
    /// Set on enable and cleared on disable; TutorialSkipButton uses it to close the running
    /// tutorial.
    /// </summary>
    public static UITutorial currentTutorial;
    public TutorialInfomation[] tutorials;
    /// <summary>
    /// Index of the open entry in tutorials, and index of the shown line in that entry's storyList.
    /// </summary>
    int curTutorial, curStory;

    System.Action OnTouchFullscreenEvent;

    void Awake() {
		
	}
	
	void OnEnable() {
        // Every page is hidden first, so only the page OpenTutorial activates is visible.
        foreach (TutorialInfomation tut in tutorials)
        {
            tut.page.SetActive(false);
        }
        curTutorial = 0;
        currentTutorial = this;
        OpenTutorial(curTutorial);
    }
	
	void Start() {
        // Start runs after the first OnEnable, so page 0 is opened a second time; this resets
        // curStory and reassigns the same handlers.
        OpenTutorial(curTutorial);
    }

    public void OpenTutorial(int idx) {
        curStory = 0;
        // A story page shows its first line, translated through LeanLocalization, as soon as it
        // opens.
        if (tutorials[idx].tType == TutorialEnum.TOUCH_STORY) tutorials[idx].chatBox.text = LeanLocalization.GetTranslation(tutorials[idx].storyList[curStory]).Text;

        curTutorial = idx;
        // Directional steps complete through the touch manager, which calls CloseAndNext;
        // full-screen presses are ignored for them.
        if(tutorials[idx].tType == TutorialEnum.TOUCH_LEFT || tutorials[idx].tType == TutorialEnum.TOUCH_RIGHT || tutorials[idx].tType == TutorialEnum.TOUCH_UP || tutorials[idx].tType == TutorialEnum.TOUCH_DOWN) {
            Data_Manager.Instance.m_Touch_Manager.tutorialFilter = tutorials[idx].tType;
            Data_Manager.Instance.m_Touch_Manager.tutorialComplete = new System.Action(CloseAndNext);
            OnTouchFullscreenEvent = null;
        } else {
            Data_Manager.Instance.m_Touch_Manager.tutorialFilter = TutorialEnum.TOUCH_NONE;
            Data_Manager.Instance.m_Touch_Manager.tutorialComplete = null;
            // Non-directional steps set cannotMove, which CloseAndNext and OnDisable clear again.
            Data_Manager.Instance.cannotMove = true;

            if (tutorials[idx].tType == TutorialEnum.TOUCH_TOUCHZONE) {
                OnTouchFullscreenEvent = null;
                // The delegate captures idx, so a press on the zone invokes that entry's event and
                // then advances.
                tutorials[idx].touchZone.onPointerClick = delegate ()
                {
                    tutorials[idx].touchZoneClickEvent.Invoke();
                    CloseAndNext();
                };
            } else if (tutorials[idx].tType == TutorialEnum.TOUCH_STORY) 
            {
                OnTouchFullscreenEvent = delegate ()
                {
                    curStory++;
                    if(tutorials[idx].storyList.Length > curStory) tutorials[idx].chatBox.text = LeanLocalization.GetTranslation(tutorials[idx].storyList[curStory]).Text;
                    else CloseAndNext();
                };
            }
            else {
                OnTouchFullscreenEvent = new System.Action(CloseAndNext);
            }
        }
        tutorials[idx].page.SetActive(true);
        
    }

    void OnDisable() {
        currentTutorial = null;
        Data_Manager.Instance.m_Touch_Manager.tutorialFilter = TutorialEnum.TOUCH_NONE;
        Data_Manager.Instance.m_Touch_Manager.tutorialComplete = null;
        Data_Manager.Instance.cannotMove = false;
        OnTouchFullscreenEvent = null;
    }

    public void CloseAndNext() {
        // cannotMove is cleared here, and OpenTutorial sets it again if the next step is
        // non-directional.
        Data_Manager.Instance.cannotMove = false;
        tutorials[curTutorial].page.SetActive(false);
        curTutorial++;
        if (tutorials.Length > curTutorial) {
            OpenTutorial(curTutorial);
        } else {
            // Disabling after the last step runs OnDisable's cleanup.
            this.gameObject.SetActive(false);
        }
    }

    public void CloseForce() {
        this.gameObject.SetActive(false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnTouchFullscreenEvent != null) OnTouchFullscreenEvent();
    }
    /// <summary>
    /// Runs on each press over the tutorial, but advances only when the current step has set a
    /// full-screen handler.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnTouchFullscreenEvent != null) OnTouchFullscreenEvent();
    }

    public void Tutorial1_1() {
        Data_Manager.Instance.m_Button_Manager.Item_Hammer();
    }

    public void Tutorial1_2() {
        Data_Manager.Instance.m_Button_Manager.do_item_hammer(Data_Manager.Instance.m_Game_Manager.GetCell(1, 3));
    }

    public void TutorialBGM_1() {
        Data_Manager.Instance.m_Button_Manager.Button_MyBGMIngame();
    }

    public void TutorialBGM_2() {
        // Replaces slot 0 with a copy of the first 12 Cell_Count entries and the current sound
        // set, saves, and closes the popup.
        PlayerData.instance.slots[0] = new MyBGMSlotData();
        PlayerData.instance.slots[0].bgmData = new int[12];

        System.Array.Copy(Data_Manager.Instance.Cell_Count, PlayerData.instance.slots[0].bgmData, 12);
        PlayerData.instance.slots[0].musicSet = (int)Data_Manager.Instance.m_Current_Sound_Set;
        PlayerData.instance.Save();
        PopupHelper.Close();
    }

}
