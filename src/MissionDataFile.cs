/*
 * Serializable records of a day's missions, with the set's clear count and each mission's
 * progress, reward and status flags.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MissionDataFileList{

    public List<MissionDataFile> m_MissionData_List = new List<MissionDataFile>();
    public int ClearMissionCount;
    public bool rewardAllClear;
}

[System.Serializable]
public class MissionDataFile{
    public int SetNum;
    public string MissionDescription;

    public int MissionProgress;
    public int MissionProgressing;
    public int MissionTarget;

    public int RewardCoin;

    /// <summary>
    /// Flags hold 0 or 1; Mission_Manager tests them with == 1 and != 1.
    /// </summary>
    public int isRewarded =0;
    public int isCleared = 0;

    public int isClearInfoRewarded = 0;
    public int SelectedCount = 0;

}
