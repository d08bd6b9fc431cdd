/*
 * Serializable player save holding coins, stars, levels, items, unlocked music, collection
 * progress and per-stage scores. The instance property loads it lazily from gb.bin in the
 * persistent data path and refreshes lastOpenLevel. Save writes the whole object with
 * BinaryFormatter, while Load reads it through SaveDataBinder and fills in missing fields.
 * SaveFromJson parses JSON and writes the result straight to the file.
 */
using UnityEngine;
using System.Collections.Generic;
using Lean.Localization;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

[System.Serializable]
public class PlayerData
{
	private static PlayerData _instance;
	public int coin;

	/// <summary>
	/// Setting Coin saves at once, while writing the coin field directly does not.
	/// </summary>
	public int Coin {
		get { return coin; }
		set { 
			coin = value;
			Save ();
		}
	}

	public int totalStar;
	public int usedStar;

	public int lastOpenLevel;
	public int lastPlayLevel;

	public int dailyRewardTime;
	public long lastDailyRewardDate;

	public MyBGMSlotData[] slots;

	public int[] itemCount;

	public List<string> musicItem = new List<string> { };

	public List<MusicCollectionDataStatus> musicCollectionStatus = new List<MusicCollectionDataStatus> ();

	public List<ScoreData> scoreList = new List<ScoreData>{ };
	public List<ExtraItem> extraList = new List<ExtraItem> ();

	public long lastCreateTime;

	public int selectedBgm = -1;

	public static PlayerData instance {
		get { 
			if (_instance == null) {
				_instance = Load ();
				if (_instance == null) {
					_instance = new PlayerData ();
					_instance.coin = Data_Manager.Instance.gameSettingDict ["GOLD_START"];
					_instance.Save ();
				}

                // Runs on first access, so lastOpenLevel matches the loaded scoreList.
                _instance.UpdateLastOpenLevel ();
			}
			return _instance;
		} set { 
			_instance = value;
		}
	}

	public void AddMusicItem(string id)
	{
		if (!CheckMusicItem (id))
			musicItem.Add (id);
	}

	public bool CheckMusicItem(string id)
	{
		return musicItem.Contains (id);
	}

	/// <summary>
	/// Highest id among scores with at least one star, or -1 when there are none; stars on ids 0, 2
	/// and 5 give 5.
	/// </summary>
	public int UpdateLastOpenLevel()
	{
		int idxMax = scoreList.Count;
		int lastOpen = -1;

		for (int i = 0; i < idxMax; i++) {
			if (scoreList [i].star > 0 && scoreList[i].id > lastOpen) {
				lastOpen = scoreList [i].id;
			}
		}

		lastOpenLevel = lastOpen;

		return lastOpen;
	}

	/// <summary>
	/// Returns the stored entry, or creates and stores a new one, so callers get an entry with a
	/// five-slot itemUseCount.
	/// </summary>
	public ScoreData GetScore(int id)
	{
		int idxMax = scoreList.Count;
		for (int i = 0; i < idxMax; i++)
		{
			if (scoreList[i].id == id)
			{
				if (scoreList[i].itemUseCount == null)
					scoreList[i].itemUseCount = new int[5];

				return scoreList[i];
			}
		}

		ScoreData newScore = new ScoreData{ id = id };
		if (newScore.itemUseCount == null) newScore.itemUseCount = new int[5];

		scoreList.Add(newScore);
		return newScore;
	}

	public void AddScore(ScoreData data) => scoreList.Add(data);

	public void UseItem(int type)
    {
		// Does nothing at zero, so this method never takes a count below zero.
		if (itemCount[type] > 0)
        {
			itemCount[type]--;
			Data_Manager.FBLog("UseItem_Item" + type);
		}
	}

	public void AddItem(int type, int amount = 1)
    {
        if (amount > 0)
        {
            itemCount[type] += amount;
        }
    }

	public int GetItemCount(int type)
    {
		return itemCount[type];
	}

	public int GetExtraItem(string key)
	{
		int idxMax = extraList.Count;
		for (int i = 0; i < idxMax; i++)
		{
			if (extraList[i].key == key) return extraList[i].value;
		}

		return -1;
	}

	public void SetExtraItem(string key, int value)
    {
		int idxMax = extraList.Count;
		for (int i = 0; i < idxMax; i++)
		{
			// Keys stay unique: an existing entry is overwritten, otherwise a new one is appended.
			if (extraList[i].key == key)
			{
				extraList[i].value = value;
				return;
			}
		}

		extraList.Add(new ExtraItem() { key = key, value = value });
	}

	public void Debug()
	{
		string log = string.Format("coin {0} totalStar {1} lastOpenLevel {2} lastPlayLevel {3}",
		                           coin,
		                           totalStar,
		                           lastOpenLevel,
		                           lastPlayLevel
		                           );
		foreach (ScoreData data in scoreList)
		{
			
			log = log + string.Format("\nid {0} score {1} star {2}",
			                          data.id,
			                          data.score,
			                          data.star);
		}
		UnityEngine.Debug.Log(log);
	}

	public MusicCollectionDataStatus GetCollectionStatus(int setIdx)
	{
		// Returns null when the set has no status yet; the checks below handle that case.
		return musicCollectionStatus.Find(p => p.set == setIdx);
	}

	public bool CheckCollectionStatus(int setIdx, string collectionKey)
    {
		var status = GetCollectionStatus(setIdx);
		if(status != null && status.clearIndex.Contains(collectionKey))
        {
			return true;
        }

		return false;
    }

	public int CheckCollectionStatusCount(MusicCollectionDataSet data)
	{
		var status = GetCollectionStatus(data.set);
		if (status == null) return 0;

		int count = 0;
		foreach(var mission in data.missionData)
        {
			if(status.clearIndex.Contains(mission.key))
            {
				count++;
            }
        }

		return count;
	}

	/// <summary>
	/// For each mission of the given music that is not yet cleared, it clears when all 12 panels
	/// match: required panels need a count above 0, the others a count of 0 or less. Returns the
	/// last mission cleared in this call, or null.
	/// </summary>
	public MusicCollectionData CollectionDataUpdate(int musicIdx, int[] panelCount)
    {
		MusicCollectionData lastCleared = null;

		var collectionDataSets = Data_Manager.Instance.gamedata.musicCollectionDataSet;
		foreach(var dataSet in collectionDataSets)
        {
			foreach(var data in dataSet.missionData)
            {
				if(data.musicIdx == musicIdx)
                {
					var status = musicCollectionStatus.Find(p => p.set == dataSet.set);
					if(status == null)
                    {
						// Status entries are created on demand, the first time any mission of the
						// set is checked.
						status = new MusicCollectionDataStatus(dataSet.set);
						musicCollectionStatus.Add(status);
                    }

					if(status.CheckClear(data.key))
                    {
						continue;
                    }

					bool isClear = true;
					for (int i = 0; i < 12; i++)
					{
						// A required panel with count 2 matches; a panel that is not required but
						// has count 1 fails and stops the check.
						if (data.collectionData[i] != panelCount[i] > 0)
						{
							isClear = false;
							break;
						}
					}

					if(isClear)
                    {
						lastCleared = data;

						status.SetClear(data.key);
						if (status.CheckAllClear(dataSet)) UnityEngine.Debug.Log("Success!!!! " + dataSet.set);

						// Saves after each clear, so several clears in one call save several
						// times.
						Save();
					}
				}
            }
        }

		return lastCleared;
    }

    public TimeSpan TotalPlayTime => DateTime.UtcNow - DateTime.FromBinary(lastCreateTime);

	public void Save(){
		try {
			string destination = Application.persistentDataPath;
			// FileMode.Create truncates any existing gb.bin, so the whole file is rewritten.
			string path = destination + "/gb.bin";
			BinaryFormatter bf = new BinaryFormatter ();

			using FileStream fileStream = new FileStream (path, FileMode.Create);
			bf.Serialize (fileStream, this);
			fileStream.Close ();
		} catch (Exception e) {
			// Write errors are only reported to analytics; the in-memory data is unchanged.
			GoogleAnalyticsV4.getInstance ().LogException (e.Message, false);
		}
	}


	public static bool isExistData(){
		string destination = Application.persistentDataPath;
		string path = destination + "/gb.bin";

		return File.Exists (path);
	}

	public static PlayerData Load(){
		string destination = Application.persistentDataPath;
		string path = destination + "/gb.bin";
		PlayerData data = null;
		try {
			using FileStream fileStream = new FileStream(path, FileMode.Open);
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new SaveDataBinder ();
			data = (PlayerData)bf.Deserialize(fileStream);
			fileStream.Close();
		} catch (Exception e) {
			// A missing file is the normal first-run case and is not reported.
			if (!(e is System.IO.FileNotFoundException))
				GoogleAnalyticsV4.getInstance ().LogException (e.Message, false);
		}

		// Any read failure, including a type rejected by the binder, leaves data null and yields
		// fresh data with the starting gold.
		if(data == null){ //save data read fail
			data = new PlayerData();
			data.coin = Data_Manager.Instance.gameSettingDict["GOLD_START"];
		}

		//NULL CHECK
		if (data.slots == null) data.slots = new MyBGMSlotData[3];
		// Saves without an item array get 20 slots, with 3 each in the first five.
		if (data.itemCount == null)
        {
			data.itemCount = new int[20];
			data.AddItem(0, 3);
			data.AddItem(1, 3);
			data.AddItem(2, 3);
			data.AddItem(3, 3);
			data.AddItem(4, 3);
		}
		if (data.musicItem == null) data.musicItem = new List<string>();
		if (data.extraList == null) data.extraList = new List<ExtraItem>();
		//NULL CHECK

		if(data.CheckMusicItem ("ALBUM_2"))
        {
			data.SetExtraItem("MUSIC_02_PIECE", 20);
		}

		if (data.CheckMusicItem("ALBUM_3"))
		{
			data.SetExtraItem("MUSIC_03_PIECE", 20);
		}

		if (data.musicCollectionStatus == null) data.musicCollectionStatus = new List<MusicCollectionDataStatus> ();

		// A first load stamps the creation time, in ToBinary form, that TotalPlayTime reads.
		if (data.lastCreateTime == 0) data.lastCreateTime = DateTime.UtcNow.ToBinary();

		return data;
	}

	public static void SaveFromJson(string json)
    {
		// The parsed data is only written to gb.bin; the in-memory instance is not replaced.
		var data = JsonUtility.FromJson<PlayerData>(json);
		if(data != null)
        {
			data.Save();
        }
    }

	public string ToJson()
    {
		return JsonUtility.ToJson(this);
    }

	/// <summary>
	/// Limits deserialization to allowed types; any other type name makes BindToType throw
	/// SerializationException, which Load catches.
	/// </summary>
	sealed class SaveDataBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !IsAllowed(type))
				throw new SerializationException("Unexpected type in save data: " + typeName);
			return type;
		}

		static bool IsAllowed(Type type)
		{
			// Arrays are judged by their element type, so int[] passes through int.
			if (type.IsArray) return IsAllowed(type.GetElementType());
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime)) return true;
			if (type.IsGenericType)
			{
				Type def = type.GetGenericTypeDefinition();
				// Generic types pass only as List, Dictionary, KeyValuePair or a
				// System.Collections.Generic equality comparer, and only when every type argument
				// passes too.
				if (def != typeof(List<>) && def != typeof(Dictionary<,>) && def != typeof(KeyValuePair<,>)
					&& !(def.Namespace == "System.Collections.Generic" && def.Name.EndsWith("EqualityComparer`1")))
					return false;
				foreach (Type arg in type.GetGenericArguments())
				{
					if (!IsAllowed(arg)) return false;
				}
				return true;
			}
			// Any other type must be declared in the same assembly as PlayerData.
			return type.Assembly == typeof(PlayerData).Assembly;
		}
	}
}
