/*
 * Lets the player pick one of three saved music slots to play on the menu, or stop it to return to
 * the default track. Each slot's play and stop events route to Play or Stop with its index. These
 * methods update PlayerData.selectedBgm, switch the sound manager and save.
 */
using UnityEngine;

public class MyBGMSettingPopup : MonoBehaviour {
    public MyBGMSlot[] slots;
    public PopupClose popupClose;

    private void Awake()
    {
        // Needs at least three slots; the captured index becomes PlayerData.selectedBgm.
        slots[0].OnPlay = () => { Play(0); };
        slots[1].OnPlay = () => { Play(1); };
        slots[2].OnPlay = () => { Play(2); };

        slots[0].OnStop = () => { Stop(0); };
        slots[1].OnStop = () => { Stop(1); };
        slots[2].OnStop = () => { Stop(2); };
    }

    public void Close()
    {
        Data_Manager.Instance.state = MENU_STATE.MENU;
        popupClose.Close();
    }

    public void Play(int slot)
    {
        // Stops the previously playing slot's view first, so only one slot shows as playing.
        if( PlayerData.instance.selectedBgm != slot && PlayerData.instance.selectedBgm > -1 )
        {
            slots[PlayerData.instance.selectedBgm].Stop();
        }

        Data_Manager.Instance.m_Sound_Manager.m_MainBGM.Stop();

        PlayerData.instance.selectedBgm = slot;
        Data_Manager.Instance.SetMainBGMVolume();
        Data_Manager.Instance.Cell_Count = PlayerData.instance.slots[PlayerData.instance.selectedBgm].bgmData;
        Data_Manager.Instance.m_Sound_Manager.ChangeSet((SOUND_SET)PlayerData.instance.slots[PlayerData.instance.selectedBgm].musicSet);
        Data_Manager.Instance.m_Sound_Manager.StartAudioAnyway();

        PlayerData.instance.Save();
    }

    public void Stop(int slot)
    {
        // -1 means no slot, the value MainSceneScript.MainMusic checks before falling back to the
        // main track.
        PlayerData.instance.selectedBgm = -1;
        Data_Manager.Instance.SetMainBGMVolume();
        Data_Manager.Instance.m_Sound_Manager.StopAllMusic();
        Data_Manager.Instance.m_Sound_Manager.m_MainBGM.Play();

        PlayerData.instance.Save();
    }
}
