/*
 * Controls one saved-music slot, chosen by slotID in PlayerData.instance.slots. An empty slot, or
 * one with forceSave set, shows a save button; otherwise it shows play or stop, depending on
 * whether it is the selected BGM. OnEnable sets the matching box and icon images. Play and Stop
 * call the owner's callbacks and swap buttons. Save stores the current 12 cell counts and sound
 * set, saves PlayerData and closes the top popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MyBGMSlot : MonoBehaviour {
    public int slotID;
    public Button btnSave;
    public Button btnPlay;
    public Button btnStop;

    public Image boxSave;
    public Image boxEmpty;
    public Image iconStop;
    public Image iconPlay;

    public bool forceSave;

    public Action OnStop;
    public Action OnPlay;

    /// <summary>
    /// Listeners are added here, once per object lifetime, while OnEnable refreshes the images on
    /// every activation.
    /// </summary>
    void Start() {
        if(PlayerData.instance.slots[slotID] == null || forceSave) {
            btnSave.gameObject.SetActive(true);
            btnPlay.gameObject.SetActive(false);
            btnStop.gameObject.SetActive(false);
        } else {
            btnSave.gameObject.SetActive(false);
            btnPlay.gameObject.SetActive(PlayerData.instance.selectedBgm != slotID);
            btnStop.gameObject.SetActive(PlayerData.instance.selectedBgm == slotID);
        }

        btnSave.onClick.AddListener(Save);
        btnPlay.onClick.AddListener(Play);
        btnStop.onClick.AddListener(Stop);

        // In stage select the save button stays visible but cannot be clicked.
        if(MainSceneScript.mode == GameMode.StageSelect) btnSave.interactable = false;
    }
    
    void OnEnable() {
        if(PlayerData.instance.slots[slotID] == null) {
            boxSave.enabled = false;
            boxEmpty.enabled = true;
            iconStop.enabled = false;
            iconPlay.enabled = false;
        } else {
            boxSave.enabled = true;
            boxEmpty.enabled = false;
            iconStop.enabled = !forceSave && PlayerData.instance.selectedBgm != slotID;
            iconPlay.enabled = !forceSave && PlayerData.instance.selectedBgm == slotID;
        }
    }

    public void Stop() {
        // OnStop and OnPlay are called directly, so the owner has to assign them before these
        // buttons are used.
        OnStop();

        btnSave.gameObject.SetActive(false);
        btnPlay.gameObject.SetActive(true);
        btnStop.gameObject.SetActive(false);

        // With forceSave both icons stay hidden, the same as in OnEnable.
        if(!forceSave) {
            iconStop.enabled = true;
            iconPlay.enabled = false;
        } else {
            iconStop.enabled = false;
            iconPlay.enabled = false;
        }
    }

    public void Play() {
        OnPlay();

        btnSave.gameObject.SetActive(false);
        btnPlay.gameObject.SetActive(false);
        btnStop.gameObject.SetActive(true);

        if(!forceSave) {
            iconStop.enabled = false;
            iconPlay.enabled = true;
        } else {
            iconStop.enabled = false;
            iconPlay.enabled = false;
        }
    }

    public void Save() {
        PlayerData.instance.slots[slotID] = new MyBGMSlotData();
        PlayerData.instance.slots[slotID].bgmData = new int[12];
        // Exactly 12 entries are copied, so Cell_Count needs at least 12, or Array.Copy throws
        // before PlayerData is saved.
        Array.Copy(Data_Manager.Instance.Cell_Count, PlayerData.instance.slots[slotID].bgmData, 12);
        PlayerData.instance.slots[slotID].musicSet = (int)Data_Manager.Instance.m_Current_Sound_Set;
        PlayerData.instance.Save();
        // Closes whichever popup is on top of PopupHelper's stack.
        PopupHelper.Close();
    }
}
