/*
 * Builds the stage's mission panel each time the object is enabled, then keeps its counters in
 * step with play. OnEnable reads the stage data on Data_Manager, picks a layout by map mission
 * type and fills missionItemList with one MissionItem per goal. The UpdateMission overloads,
 * UpdateMissionSingle and the position getters then work on that list, either by block number or
 * by position. Score goals use a text field instead of items. In stage mode the top bar's move
 * counter is written from the stage's move limit.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class MissionInfo : MonoBehaviour
{
    public TextMeshProUGUI moveCnt;
    public TextMeshProUGUI scoreCnt;
    public GameObject missionScore;
    public GameObject missionAnimal;
    public TextMeshProUGUI txtMissionScroe;
    public Animator moveBoxAnimator;

    public MissionItem missionItemPrefab;
    public Transform missionItemRoot;
    public Sprite[] missionAnimalIcons;
    public Sprite fruit;
    public Sprite tile;
    public Sprite bush;

    /// <summary>
    /// Rebuilt on every enable in creation order, so index 0 is the first goal added, which the
    /// Single methods and GetMissionIndexPosition depend on.
    /// </summary>
    public List<MissionItem> missionItemList;
    

    private void OnEnable()
    {
        // Old items are destroyed and the list replaced so a re-enable keeps no goals from before;
        // both panels start hidden and the chosen case turns one on.
        foreach (Transform item in missionItemRoot)
            Destroy(item.gameObject);
        missionItemList = new List<MissionItem>();
        missionScore.SetActive(false);
        missionAnimal.SetActive(false);

        switch (Data_Manager.Instance.m_StageData.mapType)
        {
            case MapMissionType.Basic:
                missionAnimal.SetActive(true);
                foreach (var item in Data_Manager.Instance.m_StageData.conditionClears)
                {
                    if(item.count > 0 )
                    {
                        MissionItem mItem = GameObject.Instantiate<MissionItem>(missionItemPrefab, missionItemRoot);
                        // The icon index is the base-2 logarithm of the block ID minus one, e.g.
                        // blockID 8 gives log 3 and icon 2, and blockID 2 gives icon 0; goals with
                        // a count of zero or less get no item.
                        mItem.SetItem(missionAnimalIcons[(int)(Mathf.Log(item.blockID, 2)) - 1], item.count); 
                        mItem.blockNum = item.blockID;
                        missionItemList.Add(mItem);
                    }
                }
                
                break;
            case MapMissionType.Flag:
                missionAnimal.SetActive(true);
                // Fresh dictionaries per enable: flagGroup counts how many tiles target each
                // block, and flagGroupComplete starts each of those keys at zero.
                Data_Manager.Instance.flagGroup = new Dictionary<int, int>();
                Data_Manager.Instance.flagGroupComplete = new Dictionary<int, int>();

                foreach (var item in Data_Manager.Instance.m_StageData.tiles)
                {
                    // Tiles with targetBlock 0 or below carry no flag; e.g. three tiles targeting
                    // 4 give flagGroup[4] = 3.
                    if (item.targetBlock > 0)
                    {
                        if (Data_Manager.Instance.flagGroup.ContainsKey(item.targetBlock))
                            Data_Manager.Instance.flagGroup[item.targetBlock]++;
                        else
                        {
                            Data_Manager.Instance.flagGroup.Add(item.targetBlock, 1);
                            Data_Manager.Instance.flagGroupComplete.Add(item.targetBlock, 0);
                        }
                    }
                }

                foreach (var key in Data_Manager.Instance.flagGroup.Keys)    
                {
                    MissionItem mItem = GameObject.Instantiate<MissionItem>(missionItemPrefab, missionItemRoot);
                    // One item per distinct target block, with the flag marker and the tile count
                    // as its goal.
                    mItem.SetItem(missionAnimalIcons[(int)(Mathf.Log(key, 2)) - 1], Data_Manager.Instance.flagGroup[key], true);
                    mItem.blockNum = key;
                    missionItemList.Add(mItem);
                }
                break;
            case MapMissionType.Score:
                missionScore.SetActive(true);
                txtMissionScroe.text = Data_Manager.Instance.m_StageData.clearScore.ToString();
                break;
            case MapMissionType.Bomb:
                break;
            case MapMissionType.Double:
                break;
            case MapMissionType.Triple:
                break;
            case MapMissionType.Fruit:
                missionAnimal.SetActive(true);
                // Fruit, Tile and Bush each make a single item counting matching cells or tiles;
                // blockNum is not assigned, so lookups by block number cannot be relied on for
                // them, and UpdateMissionSingle addresses index 0 instead.
                int fruitCount = 0;
                foreach (CellData item in Data_Manager.Instance.m_StageData.stages)
                {
                    if (item.attrType1 == CellType1.Fruit) fruitCount++;
                }

                MissionItem mItemF = GameObject.Instantiate<MissionItem>(missionItemPrefab, missionItemRoot);
                mItemF.SetItem(fruit, fruitCount);
                missionItemList.Add(mItemF);
                
                break;
            case MapMissionType.Tile:
                missionAnimal.SetActive(true);
                int tileCount = 0;
                foreach (TileData item in Data_Manager.Instance.m_StageData.tiles)
                {
                    if (item.floor > 0) tileCount++;
                }

                MissionItem mItemT = GameObject.Instantiate<MissionItem>(missionItemPrefab, missionItemRoot);
                mItemT.SetItem(tile, tileCount);
                missionItemList.Add(mItemT);
                break;
            case MapMissionType.Bush:
                missionAnimal.SetActive(true);
                int bushCount = 0;
                foreach (CellData item in Data_Manager.Instance.m_StageData.stages)
                {
                    // Every block type from Bush1 to Bush4 inclusive counts, which depends on
                    // those enum values being contiguous.
                    if ((int)item.blockType >= (int)BlockType.Bush1 && (int)item.blockType <= (int)BlockType.Bush4) bushCount++;
                }

                MissionItem mItemB = GameObject.Instantiate<MissionItem>(missionItemPrefab, missionItemRoot);
                mItemB.SetItem(bush, bushCount);
                missionItemList.Add(mItemB);

                break;
            default:
                break;
        }

        if(MainSceneScript.mode == GameMode.Stage)
        {
            UpdateMove(Data_Manager.Instance.m_StageData.moveLimitArray[Data_Manager.Instance.stageLevel]);
        }
        
    }

    public void UpdateMove(int cnt)
    {
        // Outside stage mode nothing is written; the value goes to the stage top bar, not to
        // moveCnt.
        if (MainSceneScript.mode == GameMode.Stage)
        {
            Data_Manager.Instance.m_TopInfo_Stage.moveCount.text = cnt.ToString();
        }
    }

    public void UpdateScore(int cnt)
    {
        scoreCnt.text = cnt.ToString();
        if(Data_Manager.Instance.m_StageData.clearScore > 0)
        {
            // Current comes before target, e.g. cnt 120 and clearScore 500 give "120/500"; without
            // a positive clearScore the mission text is left as it was.
            txtMissionScroe.text = string.Format("{1}/{0}", Data_Manager.Instance.m_StageData.clearScore, cnt);
        }
        
    }

    public void UpdateMission(int blockNum, int leftCount)
    {
        foreach (MissionItem item in missionItemList)
        {
            // Only the first item with a matching blockNum is updated; no match changes nothing.
            if(item.blockNum == blockNum)
            {
                item.UpdateCount(leftCount);
                break;
            }
            
        }
    }

    public void UpdateMission(int blockNum)
    {
        foreach (MissionItem item in missionItemList)
        {
            if (item.blockNum == blockNum)
            {
                // Counts down by one from the item's last shown value, e.g. 3 becomes 2; at 0 the
                // check box appears.
                item.UpdateCount(item.lastCount - 1);
                break;
            }

        }
    }


    public void UpdateMission(int idx, int blockID, int condition, int clearCnt)
    {
        // Addressed by list index; a negative remainder is skipped, e.g. condition 5 with clearCnt
        // 7 leaves the item unchanged, while 5 and 5 shows the check box.
        if (condition - clearCnt >= 0)
        {
            missionItemList[idx].UpdateCount(condition - clearCnt);
        }
        
    }

    public void UpdateMissionSingle(int leftCount)
    {
        missionItemList[0].UpdateCount(leftCount);
    }

    public void UpdateMissionSingle()
    {
        missionItemList[0].UpdateCount(missionItemList[0].lastCount - 1);
    }

    public Vector3 GetMissionIndexPosition(int idx)
    {
        return missionItemList[idx].missionIcon.transform.position;
    }

    public Vector3 GetMissionPosition(int idx)
    {
        // Looks up by block number and falls back to the first item, so the list must not be
        // empty.
        MissionItem item = missionItemList.Find(p => p.blockNum == idx);
        if (item != null)
        {
            return item.missionIcon.transform.position;
        }
        else
        {
            return missionItemList[0].missionIcon.transform.position;
        }
        
    }

    public void ActionMissionAnimation(int idx)
    {

    }
}
