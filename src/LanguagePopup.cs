/*
 * Lets the player choose the game language. OnEnable sets the LANGUAGE state and selects the
 * button for the current Lean Localization language through a fixed name-to-index switch.
 * SetLanguage switches the language and refreshes the stored random-box info when one exists.
 * Close sets the MENU state, plays the close animation, and CloseTransition deactivates the object
 * once the animator reaches "End".
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LanguagePopup : MonoBehaviour
{
    public Button[] langButtons;

    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    static Dictionary<string, int> languageIndexMap;

    void OnEnable()
    {
		Data_Manager.Instance.state = MENU_STATE.LANGUAGE;

		string languageString =  Lean.Localization.LeanLocalization.CurrentLanguage;
		Debug.Log(Lean.Localization.LeanLocalization.CurrentLanguage);
		int langIndex = -1;

		// Fourteen names map to indices 0–13, so langButtons must follow this order. An unlisted
		// name leaves −1 and no button is selected.
		switch (languageString)
		{
			case("Korean"):
				langIndex = 0;
				break;
			case ("Japanese"):
				langIndex = 1;
				break;
			case ("French"):
				langIndex = 2;
				break;
			case ("Russian"):
				langIndex = 3;
				break;
			case ("Portuguese"):
				langIndex = 4;
				break;
			case ("Dutch"):
				langIndex = 5;
				break;
			case ("Spanish"):
				langIndex = 6;
				break;
			case ("Thai"):
				langIndex = 7;
				break;
			case ("Italian"):
				langIndex = 8;
				break;
			case ("Indonesian"):
				langIndex = 9;
				break;
			case ("Vietnamese"):
				langIndex = 10;
				break;
			case ("ChineseSimplified"):
				langIndex = 11;
				break;
			case ("ChineseTraditional"):
				langIndex = 12;
				break;
			case ("English"):
				langIndex = 13;
				break;
			default:
				break;
		}

		if (langIndex > -1)
		{
            // Select gives that button its selected visual state.
            langButtons[langIndex].Select();
		}


    }

    public void Close()
    {
        if (!IsPlaying)
        {
            Data_Manager.Instance.state = MENU_STATE.MENU;
            Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
            animator.SetTrigger("close");
            StartCoroutine(CloseTransition());
        }
    }

    /// <summary>
    /// The two frame waits let the close trigger move the animator out of "End" before IsPlaying is
    /// polled.
    /// </summary>
    IEnumerator CloseTransition()
    {
        yield return 0;
        yield return 0;

        while (IsPlaying)
        {
            yield return 0;
        }

        yield return 0;
        this.gameObject.SetActive(false);
    }


    public bool IsPlaying
    {
        get
        {
            return !(animator.GetCurrentAnimatorStateInfo(0).IsName("End") == true);
        }
    }

    public void SetLanguage(string language)
    {
		Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);

		// A null or empty name changes nothing beyond the button sound.
		if (!string.IsNullOrEmpty(language))
        {
            Lean.Localization.LeanLocalization.CurrentLanguage = language;

            // Refreshed only when the data manager holds a random-box info object.
            if (Data_Manager.Instance.tempRandomboxInfo != null)
            {
                Data_Manager.Instance.tempRandomboxInfo.UpdateInfo();
            }
        }
    }
}
