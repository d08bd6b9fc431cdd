/*
 * Builds the mission briefing for the current stage on every enable. It shows the stage number and
 * track title, then, by the stage's mapType, either a score target or a row of MissionItem icons
 * with counts taken from the stage data. On its first start it waits for the opening animation to
 * reach "End" and closes itself. Close can also be called by hand, and the closed flag keeps
 * either path to one run. CloseTransition hides the object and then fires onCloseEvent once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Lean.Localization;
using System;

public class MissionStagePopup : MonoBehaviour
{
    public TextMeshProUGUI stage;

    public GameObject missionAnimal;
    public GameObject missionScore;

    public Transform missionItemRoot;

    public MissionItem missionItemPrefab;

    public Sprite[] missionAnimalIcons;

    public Sprite fruitIcon;

    public Sprite tileIcon;
    public Sprite bushIcon;

    public TextMeshProUGUI txt_mission_text;
    public TextMeshProUGUI txt_mission_score;
    public TextMeshProUGUI txt_music_title;

    public Animator animator;

    public Action onCloseEvent;

    bool closed;

    void OnEnable()
    {
        // Reset on every opening so Close can run again.
        closed = false;
        // Unity destroys the old items at the end of the frame, so for this frame they still sit
        // under the root beside the new ones.
        foreach (Transform item in missionItemRoot)
            Destroy(item.gameObject);
        // stageNum is zero-based here: stageNum 0 shows as stage 1.
        stage.text = LeanLocalization.GetTranslation("COMMON_04").Text + " " + (MainSceneScript.stageNum + 1);
        txt_music_title.text = Data_Manager.Instance.m_Sound_Manager.GetAlbumTitle(Data_Manager.Instance.m_StageData.musicNumber);

        // Both panels start hidden; Bomb, Double and Triple stages show neither.
        missionScore.SetActive(false);
        missionAnimal.SetActive(false);

        switch (Data_Manager.Instance.m_StageData.mapType)
        {
            case MapMissionType.Basic:
                missionAnimal.SetActive(true);

                foreach (var condition in Data_Manager.Instance.m_StageData.conditionClears)
                {
                    // A condition with count 0 gets no item.
                    if (condition.count > 0)
                    {
                        MissionItem missionItem = Instantiate(missionItemPrefab, missionItemRoot);
                        // The icon index is log2(blockID) - 1, so block IDs are powers of two from
                        // 2 upward: blockID 2 uses icon 0, and blockID 8 uses icon 2.
                        missionItem.SetItem(missionAnimalIcons[((int)Mathf.Log(condition.blockID, 2)) - 1], condition.count, false);
                        missionItem.blockNum = condition.blockID;
                    }
                }

                txt_mission_text.text = LeanLocalization.GetTranslation("STAGE_01").Text;
                break;
            case MapMissionType.Flag:
                missionAnimal.SetActive(true);

                // Each tile with targetBlock above 0 adds one to its block's count, and each
                // distinct block then gets one item using the same icon rule as Basic.
                Dictionary<int, int> flagMissions = new Dictionary<int, int>();
                foreach (var tileData in Data_Manager.Instance.m_StageData.tiles)
                {
                    if (tileData.targetBlock > 0)
                    {
                        if (flagMissions.ContainsKey(tileData.targetBlock))
                        {
                            flagMissions[tileData.targetBlock]++;
                        }
                        else {
                            flagMissions.Add(tileData.targetBlock, 1);
                        }
                    } 
                }

                foreach (var key in flagMissions.Keys)
                {
                    MissionItem missionItem = Instantiate(missionItemPrefab, missionItemRoot);
                    missionItem.SetItem(missionAnimalIcons[((int)Mathf.Log(key, 2)) - 1], flagMissions[key], false);
                    missionItem.blockNum = key;
                }

                txt_mission_text.text = LeanLocalization.GetTranslation("STAGE_03").Text;
                break;
            case MapMissionType.Score:
                missionScore.SetActive(true);
                txt_mission_score.text = Data_Manager.Instance.m_StageData.clearScore.ToString();
                txt_mission_text.text = LeanLocalization.GetTranslation("STAGE_02").Text;
                break;
            case MapMissionType.Bomb:
                break;
            case MapMissionType.Double:
                break;
            case MapMissionType.Triple:
                break;
            case MapMissionType.Fruit:
                missionAnimal.SetActive(true);
                int fruit_count = 0;

                // The fruit count is the number of stage cells whose attrType1 is Fruit, shown as
                // a single item.
                foreach (var cell in Data_Manager.Instance.m_StageData.stages)
                {
                    if (cell.attrType1 == CellType1.Fruit)
                    {
                        fruit_count++;
                    }
                }

                MissionItem fruit = Instantiate(missionItemPrefab, missionItemRoot);
                fruit.SetItem(fruitIcon, fruit_count, false);

                txt_mission_text.text = LeanLocalization.GetTranslation("STAGE_05").Text;
                break;
            case MapMissionType.Tile:
                missionAnimal.SetActive(true);
                int tile_count = 0;

                foreach (var cell in Data_Manager.Instance.m_StageData.tiles)
                {
                   // Every tile with floor above 0 counts once.
                   if (cell.floor > 0) tile_count++;
                }

                MissionItem tile = Instantiate(missionItemPrefab, missionItemRoot);
                tile.SetItem(tileIcon, tile_count, false);

                txt_mission_text.text = LeanLocalization.GetTranslation("STAGE_06").Text;
                break;
            case MapMissionType.Bush:
                missionAnimal.SetActive(true);
                int bush_count = 0;

                foreach (var cell in Data_Manager.Instance.m_StageData.stages)
                {
                    // This range test counts on Bush1 through Bush4 being consecutive enum values;
                    // each cell in the range counts once.
                    if ((int) cell.blockType >=(int)BlockType.Bush1 && (int)cell.blockType <= (int)BlockType.Bush4)
                    {
                        bush_count++;
                    }
                }

                MissionItem bush = Instantiate(missionItemPrefab, missionItemRoot);
                bush.SetItem(bushIcon, bush_count, false);

                txt_mission_text.text = LeanLocalization.GetTranslation("STAGE_07").Text;
                break;
        }
    }

  
    /// <summary>
    /// Unity runs Start only on the first activation, so only the first opening closes itself;
    /// later openings stay until Close is called.
    /// </summary>
    IEnumerator Start() {
        while (IsPlaying) {
            yield return 0;
        }

        Close();
    }

    /// <summary>
    /// The closed flag makes the automatic and manual close run only once per opening.
    /// </summary>
    public void Close()
    {
        if (!closed) {
            closed = true;
            animator.SetTrigger("close");
            StartCoroutine(CloseTransition());
        }
    }

    IEnumerator CloseTransition()
    {
        // Right after SetTrigger the state is still "End"; two frames let the close start, or the
        // loop would end at once.
        yield return 0;
        yield return 0;

        while (IsPlaying)
        {
            yield return 0;
        }
        yield return 0;

        // The object is deactivated before the callback, so onCloseEvent sees the popup already
        // hidden.
        gameObject.SetActive(false);

        if(onCloseEvent != null)
        {
            onCloseEvent();
            // Cleared after the call, so a handler fires once and must be set again for the next
            // opening.
            onCloseEvent = null;
        }
    }

    public bool IsPlaying
    {
        get
        {
            bool isAtEnd = animator.GetCurrentAnimatorStateInfo(0).IsName("End");
            return !isAtEnd;
        }
    }
}
