/*
 * Shows the daily missions held by Mission_Manager and pays out their coin rewards. OnEnable
 * rebuilds one row per entry of m_MissionSession from m_CurrentMission. It sets the all-clear
 * button from the manager's isRewardAllClear flag and from how many missions are rewarded.
 * ClickButton and ClickAllClearButton add coins through Data_Manager, spawn a Coin_Fly that
 * travels to m_CoinDesPos, and save the mission file. OnDisable rolls over to a new mission set
 * once the all-clear bonus has been taken. Close and CloseTransition hide the popup after the
 * close animation reaches "End".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization; 

public class MissionPopup : MonoBehaviour
{
    public Mission_Manager m_MissionManager;

    public GameObject[] m_MissionSession;
    public TextMeshProUGUI[] m_MissionProgressDesc;
    public TextMeshProUGUI[] m_MissionProgress;
    public TextMeshProUGUI[] m_MissionAchieveDesc;
    public GameObject[] m_MissionMedal;
    public GameObject[] m_MissionButton;
    public GameObject[] m_Mission_Reward_Effect;
    public GameObject m_TotalMissionProgressWindow;
    public GameObject m_ButtonEffect;
    public GameObject[] m_ButtonEffect_DummyPos;

    [Header("COIN")]
    public GameObject m_Coin_Fly;
    public GameObject[] m_CoinStartPos;
    public GameObject m_CoinDesPos;

    public Animator animator;

    public GameObject m_MissionAllComplete;
    public Button m_MissionAllClear;
    public TextMeshProUGUI m_MissionAllClearReward;
    public bool isRewardAllClear;

    public List<GameObject> m_FlyCoinList = new List<GameObject>();

    void OnEnable()
    {
        // Marks the daily-mission screen as the current UI state; Close sets it back to NONE.
        Data_Manager.Instance.state = MENU_STATE.DAILY_MISSION;
        m_FlyCoinList.Clear();
        int missionComplete = 0;
        for (int i = 0; i< m_MissionSession.Length; i++)
        {
            // The row widget arrays and m_CurrentMission are indexed in parallel, so each needs at
            // least as many entries as m_MissionSession.
            MissionDataFile mission = m_MissionManager.m_CurrentMission[i];

            // A MissionProgress of 0 means the row has no counter: only the achievement text is
            // shown, formatted with MissionTarget as {0} and MissionProgress as {1}.
            if (mission.MissionProgress == 0)
            {
                m_MissionProgressDesc[i].enabled = false;
                m_MissionProgress[i].enabled = false;
                m_MissionAchieveDesc[i].enabled = true;
                string desc = string.Format(LeanLocalization.GetTranslation(mission.MissionDescription).Text, mission.MissionTarget, mission.MissionProgress);
                m_MissionAchieveDesc[i].text = desc;

                // A rewarded mission shows the medal and counts toward missionComplete. Otherwise
                // the button shows RewardCoin and is clickable only once isCleared is SYNCRONIZED.
                if (mission.isRewarded == (int)SyncState.SYNCRONIZED)
                {
                    m_MissionMedal[i].SetActive(true);
                    m_MissionButton[i].SetActive(false);
                    missionComplete++;
                }
                else
                {
                    m_MissionMedal[i].SetActive(false);
                    m_MissionButton[i].SetActive(true);

                    TextMeshProUGUI txt = m_MissionButton[i].transform.Find("txt").GetComponent<TextMeshProUGUI>();
                    txt.text = mission.RewardCoin + string.Empty;

                    if (mission.isCleared == (int)SyncState.SYNCRONIZED)
                    {
                        m_MissionButton[i].GetComponent<Button>().interactable = true;
                    }
                    else
                    {
                        m_MissionButton[i].GetComponent<Button>().interactable = false;
                    }
                }
            }
            else
            {
                m_MissionProgressDesc[i].enabled = true;
                m_MissionProgress[i].enabled = true;
                m_MissionAchieveDesc[i].enabled = false;

                TextMeshProUGUI descriptionText = m_MissionProgressDesc[i];
                TextMeshProUGUI progressText = m_MissionProgress[i];
                string desc = string.Format(LeanLocalization.GetTranslation(mission.MissionDescription).Text, mission.MissionTarget, mission.MissionProgress);
                // The text goes to both labels, so ClickButton can read it from whichever one is
                // enabled.
                m_MissionAchieveDesc[i].text = desc;
                descriptionText.text = desc;

                string progressing = mission.MissionProgressing.ToString();
                // The counter reads "progressing / target" with the target in the highlight color.
                // For example, 2 of 5 colors only the 5, and 5 of 5 colors both numbers.
                if(mission.MissionProgress == mission.MissionProgressing)
                {
                    progressing = "<color=#f9e159>" + mission.MissionProgressing + "</color>";
                }
                string progress = progressing + " / " + "<color=#f9e159>" + mission.MissionProgress + "</color>";

                progressText.text = progress;

                if (mission.isRewarded == (int)SyncState.SYNCRONIZED)
                {
                    m_MissionMedal[i].SetActive(true);
                    m_MissionButton[i].SetActive(false);
                    missionComplete++;
                }
                else
                {
                    m_MissionMedal[i].SetActive(false);
                    m_MissionButton[i].SetActive(true);

                    TextMeshProUGUI txt = m_MissionButton[i].transform.Find("txt").GetComponent<TextMeshProUGUI>();
                    txt.text = mission.RewardCoin + string.Empty;

                    if (mission.isCleared == (int)SyncState.SYNCRONIZED)
                    {
                        m_MissionButton[i].GetComponent<Button>().interactable = true;
                    }
                    else
                    {
                        m_MissionButton[i].GetComponent<Button>().interactable = false;
                    }
                }
            }

        }

        // isRewardAllClear means the all-clear bonus was already paid for this mission set, so the
        // finished marker replaces the button.
        if (m_MissionManager.isRewardAllClear)
        {
            m_MissionAllComplete.SetActive(true);
            m_MissionAllClear.gameObject.SetActive(false);
        }
        else
        {
            m_MissionAllComplete.SetActive(false);
            m_MissionAllClear.gameObject.SetActive(true);
        }

        m_MissionAllClearReward.text = Data_Manager.Instance.gameSettingDict["DAILY_MISSION_REWARD"].ToString();

        // The all-clear button is enabled only when every row is rewarded: 3 of 3 enables it, 2 of
        // 3 leaves it disabled.
        if (m_MissionSession.Length == missionComplete)
        {
            m_MissionAllClear.interactable = true;
        }
        else
        {
            m_MissionAllClear.interactable = false;
        }

        // The total counter is ClearMissionCount against a fixed target of 3, highlighted when it
        // reaches 3.
        TextMeshProUGUI progressTargetText = m_TotalMissionProgressWindow.transform.Find("txt2").GetComponent<TextMeshProUGUI>();
        string progressingCount = m_MissionManager.ClearMissionCount.ToString();
        if (m_MissionManager.ClearMissionCount == 3)
        {
            progressingCount = "<color=#f9e159>" + m_MissionManager.ClearMissionCount + "</color>";
        }

        string progresstarget = progressingCount + " / " + "<color=#f9e159>" + 3 + "</color>";
        progressTargetText.text = progresstarget;

        m_MissionManager.MissionMark(false);
    }

    void OnDisable()
    {
        // After the all-clear bonus, leaving the popup picks a new daily set, saves it and clears
        // the flag, so the next open shows fresh missions.
        if (m_MissionManager.isRewardAllClear)
        {
            m_MissionManager.SelectDailyMission();
            m_MissionManager.SaveToFile();

            m_MissionManager.isRewardAllClear = false;
        }
    }

    public void ClickAllClearButton()
    {
        // This is the same DAILY_MISSION_REWARD value that OnEnable shows in the label;
        // gameSettingDict must hold that key or the lookup throws.
        int reward = Data_Manager.Instance.gameSettingDict["DAILY_MISSION_REWARD"];

        Data_Manager.Instance.AddCoinData(reward);

        // The coin starts at position 3, while ClickButton uses the clicked mission's own index.
        GameObject moveCoin = Instantiate(m_Coin_Fly, m_CoinStartPos[3].transform.position, Quaternion.identity, m_CoinStartPos[3].transform.parent);

        Transform coin_tf = moveCoin.transform;
        // Instantiate placed the coin by world position under the marker's parent. Copying
        // localPosition and resetting scale to 1 puts it exactly on the start marker in that
        // parent's space.
        coin_tf.transform.localPosition = m_CoinStartPos[3].transform.localPosition;
        coin_tf.localScale = new Vector3(1, 1, 1);

        Coin_Fly coin_core = coin_tf.GetComponent<Coin_Fly>();

        coin_core.SetDes(m_CoinDesPos.transform.localPosition, reward, true);

        m_MissionAllClear.gameObject.SetActive(false);
        m_MissionAllComplete.SetActive(true);

        // The flag is saved here, but the mission set only rolls over in OnDisable.
        m_MissionManager.isRewardAllClear = true;
        m_MissionManager.SaveToFile();
    }

    public void ClickButton(int idx)
    {
        int id = idx;

        string desc = string.Empty;

        if(m_MissionProgressDesc[idx].enabled)
        {
            desc = m_MissionProgressDesc[idx].text;
        }else if(m_MissionAchieveDesc[idx].enabled)
        {
            desc = m_MissionAchieveDesc[idx].text;
        }

        int complete = 0;
        
        MissionDataFile mission = m_MissionManager.m_CurrentMission[idx];

        Data_Manager.Instance.Play_SFX(SFX.REWARDCLICK);
        

        // The button is only clickable when isCleared is already SYNCRONIZED, so both flags end
        // SYNCRONIZED and the next open shows the medal.
        mission.isCleared = (int)SyncState.SYNCRONIZED;
        mission.isRewarded = (int)SyncState.SYNCRONIZED;

        // The file is saved before the coins are added and before the coin animation starts.
        m_MissionManager.SaveToFile();

        m_MissionManager.MissionMark(false);

        Data_Manager.Instance.AddCoinData(mission.RewardCoin);
        
        GameObject moveCoin = Instantiate(m_Coin_Fly, m_CoinStartPos[id].transform.position, Quaternion.identity, m_CoinStartPos[id].transform.parent);
        // Per-mission coins are tracked in m_FlyCoinList, which OnEnable clears on the next open.
        m_FlyCoinList.Add(moveCoin);

        Transform coin_tf = moveCoin.transform;
        coin_tf.transform.localPosition = m_CoinStartPos[id].transform.localPosition;
        coin_tf.localScale = new Vector3(1, 1, 1);

        Coin_Fly coin_core = coin_tf.GetComponent<Coin_Fly>();

        coin_core.SetDes(m_CoinDesPos.transform.localPosition, mission.RewardCoin, true);

        m_MissionButton[id].SetActive(false);
        m_MissionMedal[id].SetActive(true);

        // Recounts the rewarded missions, this one included, so the all-clear button can unlock
        // without reopening the popup.
        for (int i = 0; i < m_MissionSession.Length; i++)
        {
            MissionDataFile missions = m_MissionManager.m_CurrentMission[i];

            if (missions.isRewarded == (int)SyncState.SYNCRONIZED)
            {
                complete++;
            }
        }

        if(complete == 3)
        {
            m_MissionManager.MissionMark(false);
        }

        // Unlocks only with ClearMissionCount at 3 and at least 3 rewards; in any other case the
        // button stays as OnEnable set it.
        if(m_MissionManager.ClearMissionCount == 3 && complete >= 3)
        {
            m_MissionAllClear.interactable = true;
        }
    }

    public void Close()
    {
        // Ignored until the animator is in "End", so taps during the opening animation or a
        // running close do nothing.
        if(IsPlaying == false) {
            Data_Manager.Instance.state = MENU_STATE.NONE;
            Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);

            animator.SetTrigger("close");
            StartCoroutine (CloseTransition());
        }
    }

    IEnumerator CloseTransition() {
		// After SetTrigger the state is still "End" for this frame; waiting lets the close start,
		// or the loop below would exit at once.
		yield return 0;

		while (IsPlaying) {
			yield return 0;
		}

		yield return 0;
        gameObject.SetActive(false);
	}

    public bool IsPlaying
	{
		get {
			// Only layer 0 counts; the popup is treated as animating whenever that layer is in any
			// state but "End".
			bool isAtEnd = animator.GetCurrentAnimatorStateInfo(0).IsName("End");
			return !isAtEnd;
		}
	}
}
