using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's data asset (Resources/GameDataObject.json): settings, daily missions, random box
/// prizes, music collections, the stage list and the tutorials.
/// </summary>
[CreateAssetMenu(fileName = "GameDataObject", menuName = "Data/GameDataObject")]
public class GameDataObject : ScriptableObject
{
    /// <summary>
    /// One named number of the settings, e.g. GOLD_START.
    /// </summary>
    [System.Serializable]
    public class SettingData
    {
        public string key;
        public int value;
    }

    /// <summary>
    /// A tutorial prefab; a negative stagenum -n is shown on the n-th classic start.
    /// </summary>
    [System.Serializable]
    public class TutorialData
    {
        public int stagenum;
        public string prefabName;
    }

    /// <summary>
    /// Number of shipped stages, stage/Normal/1 .. stage/Normal/MaxStage.
    /// </summary>
    public int MaxStage;

    public List<SettingData> settings = new List<SettingData>();

    /// <summary>
    /// Blocks of each number (2 .. 4096) to collect before its hidden look is shown.
    /// </summary>
    public int[] hiddenCellTable = new int[12];

    public TutorialData[] tutorialData = new TutorialData[0];

    public MissionDataSet[] missionSet = new MissionDataSet[0];

    public RandomBoxTable[] randomBoxData = new RandomBoxTable[0];

    public MusicCollectionDataSet[] musicCollectionDataSet = new MusicCollectionDataSet[0];

    /// <summary>
    /// One entry per stage; missionType is the stage's MapMissionType + 1.
    /// </summary>
    public StageInfoData[] stageInfoData = new StageInfoData[0];
    public StageInfoData[] stageInfoDataB = new StageInfoData[0];

    /// <summary>
    /// The settings as a new dictionary; a key listed twice keeps its last value.
    /// </summary>
    public Dictionary<string, int> GetDictionary()
    {
        Dictionary<string, int> dict = new Dictionary<string, int>();
        foreach (SettingData setting in settings)
        {
            dict[setting.key] = setting.value;
        }
        return dict;
    }
}
