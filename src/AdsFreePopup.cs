/*
 * Ad-removal popup: each time it is enabled it sets the menu state to ADS_FREE and shows the night
 * or day background, and its purchase handler plays the button sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;

public class AdsFreePopup : MonoBehaviour
{
    public GameObject m_BG_NightModeOn;
    public GameObject m_BG_NightModeOff;

    void Start()
    {

    }

    void OnEnable()
    {
        Data_Manager.Instance.state = MENU_STATE.ADS_FREE;

        // With no saved value, the default 1 selects the night background.
        int night_state = PlayerPrefs.GetInt("NIGHT_STATE", 1);
        if (night_state == 1)   // 1=on 2=off
        {
            m_BG_NightModeOn.SetActive(true);
            m_BG_NightModeOff.SetActive(false);
        }
        else
        {
            m_BG_NightModeOn.SetActive(false);
            m_BG_NightModeOff.SetActive(true);
        }
    }

    public void PurchaseRemoveAds()
    {
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }
}
