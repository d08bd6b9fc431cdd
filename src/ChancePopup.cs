/*
 * Continue-or-give-up popup shown after a failed game. On enable it picks the failure and bonus
 * texts from the game manager's end condition. It then wires the continue button to
 * GameOver_Continue2, passing true with the ad icon when a reward video is loaded, and false with
 * the gold icon otherwise. CheckAdSimple polls once per second until a video is loaded, then
 * enables the button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;

public class ChancePopup : MonoBehaviour
{
    public Button btnGiveUp;
    public Button btnContinue;
    public GameObject iconGold;
    public GameObject iconAdVideo;

    public TextMeshProUGUI bonusText;
    public TextMeshProUGUI failText;

    void Awake()
    {

    }

    void OnEnable()
    {
        SetBonusText();

        if (Ads_Manager.Instance().IsRewardVideoLoaded())
        {
            iconGold.SetActive(false);
            iconAdVideo.SetActive(true);
            btnContinue.interactable = true;

            // Listeners are cleared first because OnEnable runs on every show; without this, each
            // reopen would add another handler and one click would continue several times.
            btnContinue.onClick.RemoveAllListeners();
            btnContinue.onClick.AddListener(() =>
            {
                Data_Manager.Instance.m_Button_Manager.GameOver_Continue2(this.gameObject, true);
            });
        }
        else {
            btnContinue.interactable = true;
            iconGold.SetActive(true);
            iconAdVideo.SetActive(false);
            
            btnContinue.onClick.RemoveAllListeners();
            btnContinue.onClick.AddListener(() =>
            {
                Data_Manager.Instance.m_Button_Manager.GameOver_Continue2(this.gameObject, false);
            });
        }
    }

    void OnDisable()
    {
        // Stopping by name only affects a coroutine that was started by its string name.
        StopCoroutine ("CheckAdSimple");
    }

    public void SetBonusText()
    {
        // Checks run in order: time bomb, full board, then out of moves; if none holds, the texts
        // from the last showing remain.
        if (Data_Manager.Instance.m_Game_Manager.IsTimeBombOver())
        {
            failText.text = LeanLocalization.GetTranslationText("CHANCE_09");
            bonusText.text = LeanLocalization.GetTranslationText("CHANCE_10");
        }
        else if (Data_Manager.Instance.m_Game_Manager.IsStageCellFull())
        {
            failText.text = LeanLocalization.GetTranslationText("CHANCE_02");
            bonusText.text = LeanLocalization.GetTranslationText("CHANCE_06");
        }
        else if (Data_Manager.Instance.m_Game_Manager.IsMoveOver())
        {
            failText.text = LeanLocalization.GetTranslationText("CHANCE_01");
            bonusText.text = LeanLocalization.GetTranslationText("CHANCE_05");
        }
    }

    IEnumerator CheckAdSimple()
    {
        while (1 == 1)
        {
            if (Ads_Manager.Instance().IsRewardVideoLoaded())
            {
                break;
            }

            yield return new WaitForSeconds(1);
        }

        btnContinue.interactable = true;
    }
}
