/*
 * Plain serializable records: one stage's score and play statistics, a music set with its BGM slot
 * values, and a string key paired with an int value.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ScoreData
{
	public int id;
	public int score;
    public int star;
	public int failCount;
	public int clearCount;
	public int playCount;
	public long totalPlayTime;
	public long clearPlayTime;
	/// <summary>
	/// Each new record starts with five zeroed counters.
	/// </summary>
	public int[] itemUseCount = new int[5];
}

[System.Serializable]
public class MyBGMSlotData
{
    public int musicSet;
    public int[] bgmData;
}

[System.Serializable]
public class ExtraItem
{
    public string key;
    public int value;
}
