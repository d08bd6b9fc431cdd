/*
 * Rating prompt: enabling it sets the menu state to RATE. Rating records RateComplete, opens the
 * localized link and reports completion two frames later. Closing adds one to RateIgnore and
 * reports at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lean.Localization;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class RatePopup : MonoBehaviour
{
    public Animator animator;

    public System.Action<bool> onComplete;

    void Start()
    {
        
    }

    void OnEnable()
    {
        Data_Manager.Instance.state = MENU_STATE.RATE;
    }

    public void RateButton()
    {
        string url = LeanLocalization.GetTranslation("SHARE_02").Text;
        PlayerPrefs.SetInt("RateComplete", 1);
        Application.OpenURL(url);
        Data_Manager.Instance.state = MENU_STATE.NONE;
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        StartCoroutine(coComplete());
    }

    /// <summary>
    /// onComplete is invoked without a null check, so it must be assigned before either button is
    /// used; both paths pass false.
    /// </summary>
    IEnumerator coComplete()
    {
        yield return null;
        yield return null;
        onComplete.Invoke(false);
    }

    public void Close()
    {
        int ignoreCount = PlayerPrefs.GetInt("RateIgnore", 0);
        PlayerPrefs.SetInt("RateIgnore", ignoreCount + 1);
        onComplete.Invoke(false);
    }

    IEnumerator CloseTransition()
    {
        yield return null;
        yield return null;
        yield return new WaitWhile(() => IsPlaying == true);
        yield return null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// True until layer 0 of the animator is in the End state.
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            if(animator.GetCurrentAnimatorStateInfo(0).IsName("End") == true)
            {
                return false;
            }
            return true;
        }
    }

    
}
