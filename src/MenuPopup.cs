using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;

public class MenuPopup : MonoBehaviour
{
    public GameObject m_BGM_Button_on;
    public GameObject m_BGM_Button_off;
    public GameObject m_SFX_Button_on;
    public GameObject m_SFX_Button_off;
    public GameObject m_NightMode_Button_on;
    public GameObject m_NightMode_Button_off;
    public GameObject m_NOtification_Button_on;
    public GameObject m_NOtification_Button_off;

    public Animator animator;

    public TextMeshProUGUI version;
    public TextMeshProUGUI copyRight;
    public TextMeshProUGUI saveTime;

    public GameObject android;
    public GameObject ios;
    
    [Header("NIGHT MODE")]
    public Image m_BG;
    public Text m_Title_Text;

    void Start()
    {
        if (android != null)
        {
            ios.SetActive(false);
            android.SetActive(true);
        }

        
    }

    void OnEnable()
    {
        // Missing keys default to 1, so a fresh install shows every toggle as on.
        int bgm = PlayerPrefs.GetInt("BGM_STATE", 1);
        int sfx = PlayerPrefs.GetInt("SFX_STATE", 1);
        int night = PlayerPrefs.GetInt("NIGHT_STATE", 1);
        int noti = PlayerPrefs.GetInt("NOTIFICATION_STATE", 1);


        SetBGM(bgm == 1);
        SetSFX(sfx == 1);
        SetNoti(noti == 1);

        // The assigned version label marks this as the settings popup for logging; without it the
        // open is logged as the pause popup.
        if(version != null) {
            Data_Manager.FBLog("OpenPopup_Setting");
            version.text = "ver " + Native_Manager.GetVersionString();
        }
        else
            Data_Manager.FBLog("OpenPopup_Pause");
        if (copyRight != null)
        {
            copyRight.text = "Copyright 2018. LORVORO all rigth reserved.";
        }
        UpdateSaveTime();
    }

    public void UpdateSaveTime() {
        if (saveTime != null) {
            // The label stays hidden until SAVETIME exists; it then shows the localized prefix, a
            // space and the stored string as is.
            if (PlayerPrefs.HasKey("SAVETIME")) {
                saveTime.enabled = true;
                saveTime.text = LeanLocalization.GetTranslation("SETTING_12").Text + " " + PlayerPrefs.GetString("SAVETIME");
            } else {
                saveTime.enabled = false;
            }
        }
    }

    public void SetBGM(bool isSet)
    {
        m_BGM_Button_on.SetActive(isSet);
        m_BGM_Button_off.SetActive(!isSet);
    }

    public void SetSFX(bool isSet)
    {
        m_SFX_Button_on.SetActive(isSet);
        m_SFX_Button_off.SetActive(!isSet);
    }

    public void SetNoti(bool isSet)
    {
        // Only the on button is checked, so a popup without notification toggles leaves both
        // fields unassigned.
        if(m_NOtification_Button_on != null) {
            m_NOtification_Button_on.SetActive(isSet);
            m_NOtification_Button_off.SetActive(!isSet);
        }
    }

    public void CloseHelp(GameObject helpWindow)
    {
        helpWindow.SetActive(false);
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
    }

    public void CloseMenu()
    {
        // Ignored unless the animator rests in "End", so a tap during the opening animation or a
        // running close does nothing.
        if(IsPlaying == false) {
            Data_Manager.Instance.state = MENU_STATE.NONE;
			Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);

			animator.SetTrigger("close");
            StartCoroutine( CloseTransition() );
        }
    }

    IEnumerator CloseTransition()
    {
		// Right after SetTrigger the state is still "End"; waiting a frame lets the animator leave
		// it, or the loop would exit at once.
		yield return 0;

		while (IsPlaying) {
			yield return 0;
		}
		yield return 0;
        gameObject.SetActive(false);
	}

    public bool IsPlaying
	{
		get {
			bool isAtEnd = animator.GetCurrentAnimatorStateInfo(0).IsName("End");
			return !isAtEnd;
		}
	}

}
