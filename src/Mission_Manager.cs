/*
 * Keeps the player's daily missions. Start compares today with the date saved in PlayerPrefs, then
 * builds a first set, picks an unused set for a new day, or reloads the current set from an XML
 * file in the persistent data path. Sets come from the game data through LoadXml, which each
 * builder calls first. ReportMission advances or clears missions as gameplay reports blocks or
 * scores, and every change ends in SaveToFile, which writes on a background task. MissionMark
 * shows the main-scene marker while a cleared mission still waits for its reward.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Mission_Manager : MonoBehaviour{

    public GameObject[] m_MissionSession;
    /// <summary>
    /// Copy of the game data's mission set list, refreshed by LoadXml before a set is chosen.
    /// </summary>
    private List<MissionDataSet> m_MissionList = new List<MissionDataSet>();

    public List<MissionDataFile> m_CurrentMission = new List<MissionDataFile>();
    private MissionDataFileList MissionDataList;

    private string DataPath;
    private static readonly object saveLock = new object();

    public GameObject m_MissionChest;
    public bool isRewardAllClear = false;

    public GameObject m_MissionButton;
    public GameObject m_MissionMark;
    public Animator m_MissionAnimator;

    /// <summary>
    /// Missions cleared in the current set; it is saved with the set, and SelectDailyMission sets
    /// it to zero when it finds a new set.
    /// </summary>
    public int ClearMissionCount = 0; 

    // Use this for initialization
    void Start ()
    {
        // DateTime.Today has no time part, and the saved date comes from it too, so the day
        // difference below is a whole number of days.
        DateTime today = DateTime.Today;
        // The first run has no saved date and creates a new set; a later day selects an unused
        // set.
        DateTime loadDate = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("Mission_Date",today.AddDays(-1).ToBinary().ToString())));

        //First Time
        if (!PlayerPrefs.HasKey("Mission_Date"))
        {
            PlayerPrefs.SetString("Mission_Date", today.ToBinary().ToString());
            CreateNewDailyMission();
            SaveToFile();
        }
        else if ((today - loadDate).TotalDays >= 1)
        {
            
            PlayerPrefs.SetString("Mission_Date", today.ToBinary().ToString());
            SelectDailyMission();
            SaveToFile();
        }
        else
        {
            LoadFromFile();
            SaveToFile();
        }
      
        // The mark is hidden first and turned on only when some cleared mission still has
        // isRewarded at 0.
        MissionMark(false);

        //if Have Cleared Mission Mark Active on MainScene
        for (int i = 0; i < m_CurrentMission.Count; i++)
        {
           if(m_CurrentMission[i].isCleared == 1 && m_CurrentMission[i].isRewarded ==0)
            {
                MissionMark(true);
                break;
            }
        }
    }
	
    //Miss All Clear =! Daily Mission Reset
    void CreateNewDailyMission()
    {
        // Unlike SelectDailyMission, any set may be picked here, even one marked as used, and
        // ClearMissionCount and isRewardAllClear are left unchanged.
        LoadXml();

        int randomSet = 0;
        m_CurrentMission.Clear();

        randomSet = UnityEngine.Random.Range(0, m_MissionList.Count);
        MissionData[] aMission = m_MissionList[randomSet].missionData;
		
        for (int i = 0; i < aMission.Length; i++)
        {
            MissionDataFile data = new MissionDataFile ();

            data.MissionDescription = aMission[i].languageKey;
            data.MissionProgress = aMission[i].progress; 
            data.MissionProgressing = 0; 
            data.MissionTarget = aMission[i].target;
            data.RewardCoin = aMission[i].reward;
            data.SetNum = aMission[i].set;
            data.isRewarded = 0;
            data.isCleared = 0;
            // Writes 3 both into the new record and into the set's MissionData array, so
            // SelectDailyMission skips this set while that value stays nonzero.
            data.SelectedCount = aMission[i].selectedCount = 3;
            m_CurrentMission.Add(data);
        }
    }

    public void SelectDailyMission()
    {

        LoadXml();

        int randomSet = 0;
        m_CurrentMission.Clear();
        // Bounds the search: the counter reaches 100 on the hundredth pass and breaks before
        // picking, so at most 99 sets are tried.
        int failConstruction = 0;

        
        while (true)
        {

            failConstruction++;
            // When every try hits a used set, the loop ends with m_CurrentMission empty; Start
            // saves that empty list, and the next same-day LoadFromFile replaces it with a new
            // set.
            if (failConstruction >= 100)
               break;

            randomSet = UnityEngine.Random.Range(0, m_MissionList.Count);
            MissionData[] aMission = m_MissionList[randomSet].missionData;

        
            // Only the first mission's selectedCount decides whether the whole set counts as used.
            if (aMission[0].selectedCount != 0)
            {
                continue;
            }
        


            for (int i = 0; i < aMission.Length; i++)
            {
                MissionDataFile data = new MissionDataFile ();

                data.MissionDescription = aMission[i].languageKey;
                data.MissionProgress = aMission[i].progress;
                data.MissionProgressing = 0;
                data.MissionTarget = aMission[i].target;
                data.RewardCoin = aMission[i].reward;
                data.SetNum = aMission[i].set;
                data.isRewarded = 0;
                data.isCleared = 0;
                data.SelectedCount = aMission[i].selectedCount = 3;
                m_CurrentMission.Add(data);
            }

            ClearMissionCount = 0;
            isRewardAllClear = false;
            break;
        }
    }

    void LoadXml()
    {
        // Copies the list, not its sets; the MissionData arrays inside are the same arrays the
        // game data holds.
        m_MissionList = new List<MissionDataSet>(Data_Manager.Instance.gamedata.missionSet);
    }

    public void SaveToFile()
    {
        DataPath = Application.persistentDataPath;

        // The list and the flags are copied here, so the background task writes them as they were
        // when it was queued, and one save at a time writes the file.
        List<MissionDataFile> missions = new List<MissionDataFile>(m_CurrentMission);
        bool rewardAllClear = isRewardAllClear;
        int clearMissionCount = ClearMissionCount;
        Loom.RunAsync(() => 
        {
            // Any exception during the write is caught and dropped, so a failed save reports
            // nothing.
            lock (saveLock)
            try
            {
                if (DataPath == string.Empty || DataPath == null)
                {
                    DataPath = Application.persistentDataPath;
                }

                // The file holds XML from XmlSerializer despite its .bin name; LoadFromFile builds
                // the same path to read it.
                string strFileName = "\\MS.bin";
                string strTmpFile = DataPath + strFileName;

                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer (typeof(MissionDataFileList)); 

                MissionDataFileList saveData = new MissionDataFileList();
                saveData.m_MissionData_List = new List<MissionDataFile>();

                saveData.rewardAllClear = rewardAllClear;

                {
                    int arrayLength = missions.Count;
                    for (int Count = 0; Count < arrayLength; Count++)
                    {
                        saveData.m_MissionData_List.Add(missions[Count]);
                    }
                }

                saveData.ClearMissionCount = clearMissionCount;

                // FileMode.Create truncates an existing file, so each save replaces the whole
                // previous set.
                System.IO.FileStream cFile = new System.IO.FileStream(strTmpFile, System.IO.FileMode.Create); 
                xmlSerializer.Serialize(cFile, saveData);
                cFile.Close(); 
            }
            catch
            {
            }
        });
    }
     

     

    /// <summary>
    /// Start calls this without isProgressReset; when it is true, the clear count is zeroed after
    /// loading and a fresh set is rolled if the all-clear reward was taken.
    /// </summary>
    void LoadFromFile(bool isProgressReset = false)
    {

        DataPath = Application.persistentDataPath;
        if (DataPath == string.Empty || DataPath == null)
        {
            DataPath = Application.persistentDataPath;
        }

        string strFileName = "\\MS.bin";
        string strTmpFile = DataPath + strFileName;
 
        System.IO.FileStream cFile = null;

        try
        { 

            // FileMode.Open throws when the file is missing, which sends a first load or a lost
            // file into the catch and a new set.
            cFile = new System.IO.FileStream(strTmpFile, System.IO.FileMode.Open);
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(MissionDataFileList));
            MissionDataList = (MissionDataFileList)xmlSerializer.Deserialize(cFile);
            cFile.Close(); 
        }
        catch (Exception)
        { 
            if (cFile != null)
            {
                cFile.Close(); 
            }

            CreateNewDailyMission();
            SaveToFile();
        }
       
        // After the catch, MissionDataList stays null, and nothing below runs.
        if (MissionDataList != null)
        {
			// An empty saved list is handled like a missing file and replaced by a new set below.
			if (MissionDataList.m_MissionData_List.Count != 0)
			{
	            {
	                m_CurrentMission.Clear();
	                int arrayLength = MissionDataList.m_MissionData_List.Count;
	                for (int Count = 0; Count < arrayLength; Count++)
	                {
	                    m_CurrentMission.Add(MissionDataList.m_MissionData_List[Count]);
	                }
	            }

	            ClearMissionCount = MissionDataList.ClearMissionCount;
	            isRewardAllClear = MissionDataList.rewardAllClear;

	            if (isProgressReset)
	            {
	                // Zeroes both the live count and the loaded record's count; isRewardAllClear
	                // keeps its loaded value.
	                ClearMissionCount = MissionDataList.ClearMissionCount = 0;

	                if (isRewardAllClear)
	                    CreateNewDailyMission();

	                SaveToFile();
	            }
			}
			else
			{
				CreateNewDailyMission ();
				SaveToFile ();
			}
        }
    }

    // Using Report Mission
	public void ReportMission(int blockNum, int Score = 0)
    {

        // A nonzero Score checks only score missions, those with MissionProgress 0, and clears
        // each whose target is at most the score; blockNum is ignored then.
        if (Score != 0)
        {
            int listLength = m_CurrentMission.Count;
            for (int i = 0; i < listLength; i++)
            {
                if ( m_CurrentMission[i].MissionProgress == 0 && m_CurrentMission[i].MissionTarget <= Score
                   && m_CurrentMission[i].isCleared != 1 && m_CurrentMission[i].isRewarded != 1)
                {
                    m_CurrentMission[i].isCleared = 1;
                    // The isCleared check above keeps a mission from adding to ClearMissionCount
                    // twice.
                    ClearMissionCount++;
                    MissionMark(true);
                }
            }
        }
        else
        {
            
            int listLength = m_CurrentMission.Count;
            for (int i = 0; i < listLength; i++)
            {
                MissionDataFile data = m_CurrentMission[i];
                // For block missions MissionTarget holds a block number and MissionProgress the
                // count needed: with progress 3 and target 5, the third call with blockNum 5
                // raises MissionProgressing to 3 and clears it.
                if (blockNum == data.MissionTarget && data.isCleared != 1 && data.isRewarded != 1 && data.MissionProgressing < data.MissionProgress)
                {
                    data.MissionProgressing++;
    
                    if (data.MissionProgressing >= data.MissionProgress)
                    {
                        data.MissionProgressing = data.MissionProgress;
                        data.isCleared = 1;
                        
                        ClearMissionCount++;
                        
                        MissionMark(true);
                    }
                }
            }
        }

        SaveToFile();
    }

    public void MissionMark(bool isActive)
    {
        if(isActive == true)
        {
            m_MissionMark.SetActive(true);
            m_MissionAnimator.enabled = true;
        }
        else
        {
            m_MissionMark.SetActive(false);
            if(m_MissionAnimator.isInitialized == false)
            {
                m_MissionAnimator.Rebind();
            }
            m_MissionAnimator.enabled = false;

        }
    }

    public void MissionButtonActive(bool isActive)
    {
        m_MissionButton.SetActive(isActive);
    }
    

}
