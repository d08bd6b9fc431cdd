/*
 * Serializable collection entries, sets grouping them with a reward, and a per-set status that
 * records cleared entry keys and is checked against a set by key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MusicCollectionData
{
    public string key;
    public string languageKey;
    public int collectionSet;
    public int musicIdx;
    public int reward;
    public string iconName;
    public bool[] collectionData;
    public int selectedCount;
}

[System.Serializable]
public class MusicCollectionDataSet
{
    public int set;
    public int reward;
    public MusicCollectionData[] missionData;
}

[System.Serializable]
public class MusicCollectionDataStatus
{
    public int set;
    public bool isReward;
    public List<string> clearIndex = new List<string>();

	public MusicCollectionDataStatus(int setNumber)
    {
        this.set = setNumber;
	}

    /// <summary>
    /// Returns true only if every entry key in the set is in clearIndex; an empty missionData array
    /// gives true.
    /// </summary>
    public bool CheckAllClear(MusicCollectionDataSet data)
    {
        for(int i=0;i<data.missionData.Length;i++)
        {
            if(!clearIndex.Contains(data.missionData[i].key))
            {
                return false;
            }
        }
        return true;
    }

    public bool CheckClear(string key)
    {
        return clearIndex.Contains(key);
    }
    public void SetClear(string key)
    {
        // Skipping known keys keeps clearIndex free of duplicates, so each key is added and logged
        // once.
        if(!clearIndex.Contains(key))
        {
            clearIndex.Add(key);
            Debug.Log("Clear!!!! "+key);
        }
    }
}
