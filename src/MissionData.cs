/*
 * Serializable records for one mission's key, progress, target and reward counters, and a numbered
 * set grouping several missions.
 */
using UnityEngine;

[System.Serializable]
public class MissionData
{
    public string key;
    public int set;
    public string languageKey;
    public int progress;
    public int target;
    public int reward;
    public int selectedCount;
}

[System.Serializable]
public class MissionDataSet
{
    public int set;
    public MissionData[] missionData;
}
