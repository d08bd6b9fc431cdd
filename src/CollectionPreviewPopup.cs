/*
 * Shows one collection entry's album title, description and which of 12 animals it uses, and can
 * play that combination as a preview. Starting a preview saves Data_Manager's Cell_Count array,
 * replaces it with 1 or 0 per animal and switches the sound set to the entry's album. Stopping or
 * closing calls RestoreBGM to bring back the earlier music.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CollectionPreviewPopup : MonoBehaviour
{
    public TextMeshProUGUI title;
    public GameObject[] animals;
    public MusicCollectionData collectionData;
    public string collectionDesc;

    public PopupClose pupopClose;

    public GameObject btnPlay;
    public GameObject btnStop;

    private bool playPreview = false;

    int[] cellCount = new int[12];

    private void OnEnable()
    {
        playPreview = false;
        // musicIdx is 1-based, so one is subtracted for album titles and sound sets.
        title.text = Data_Manager.Instance.m_Sound_Manager.GetAlbumTitle(collectionData.musicIdx - 1) + "\n" + collectionDesc;
        for (int i = 0; i < 12; i++)
        {
            animals[i].SetActive(collectionData.collectionData[i]);
        }
        btnStop.SetActive(true);
        btnPlay.SetActive(false);
    }

    public void Close()
    {
        if (playPreview)
            RestoreBGM();

        pupopClose.Close();
    }

    public void ButtonPreview()
    {
        playPreview = !playPreview;

        if (playPreview)
        {
            btnStop.SetActive(false);
            btnPlay.SetActive(true);

            // Keeps a reference to the current array; the new array assigned below leaves it
            // untouched, so RestoreBGM can put it back.
            cellCount = Data_Manager.Instance.Cell_Count;

            Data_Manager.Instance.m_Sound_Manager.m_MainBGM.Stop();

            Data_Manager.Instance.Cell_Count = new int[12];
            for (int i = 0; i < 12; i++)
            {
                int cellValue = collectionData.collectionData[i] ? 1 : 0;
                Data_Manager.Instance.Cell_Count[i] = cellValue;
            }
            
            Data_Manager.Instance.m_Sound_Manager.ChangeSet((SOUND_SET)(collectionData.musicIdx - 1));
            Data_Manager.Instance.m_Sound_Manager.StartAudioAnyway();
        }
        else
        {
            btnStop.SetActive(true);
            btnPlay.SetActive(false);
            RestoreBGM();
        }
    }

    public void RestoreBGM()
    {
        // Outside stage select, the saved cells and the current stage's music set return. In stage
        // select, the chosen BGM slot is replayed, or with no slot (-1) all music stops and the
        // main BGM plays.
        if(MainSceneScript.mode != GameMode.StageSelect)
        {
            Data_Manager.Instance.Cell_Count = cellCount;
            Data_Manager.Instance.m_Sound_Manager.ChangeSet((SOUND_SET)Data_Manager.Instance.m_StageData.musicNumber);
            Data_Manager.Instance.m_Sound_Manager.StartAudioAnyway();
        }
        else if (PlayerData.instance.selectedBgm > -1)
        {
            Data_Manager.Instance.Cell_Count = PlayerData.instance.slots[PlayerData.instance.selectedBgm].bgmData;
            Data_Manager.Instance.m_Sound_Manager.ChangeSet((SOUND_SET)PlayerData.instance.slots[PlayerData.instance.selectedBgm].musicSet);
            Data_Manager.Instance.m_Sound_Manager.StartAudioAnyway();
        }
        else
        {
            Data_Manager.Instance.m_Sound_Manager.StopAllMusic();
            Data_Manager.Instance.m_Sound_Manager.m_MainBGM.Play();
        }
    }
}
