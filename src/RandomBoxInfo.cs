/*
 * Shows progress toward star-funded random boxes and opens the gift popup when at least one box is
 * available. OnEnable registers the instance on Data_Manager and refreshes it.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using TMPro;

public class RandomBoxInfo : MonoBehaviour
{
    public TextMeshProUGUI starCount;
    public Image gauge;
    public TextMeshProUGUI boxCount;
    public TextMeshProUGUI description;
    public Button btnOpen;
    public Animator boxAnim;
    private void OnEnable()
    {
        Data_Manager.Instance.tempRandomboxInfo = this;
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        // Available stars are earned minus spent. Whole boxes come from integer division by
        // STAR_INTERVAL, and the gauge is clamped so it stays full once one box is reached.
        int totalStarCt = PlayerData.instance.totalStar - PlayerData.instance.usedStar;
        int boxCt = totalStarCt / Data_Manager.STAR_INTERVAL;
        boxCount.text = boxCt.ToString();
        starCount.text = totalStarCt + "/" + Data_Manager.STAR_INTERVAL;
        gauge.fillAmount = Mathf.Clamp01((float)totalStarCt / (float)Data_Manager.STAR_INTERVAL);
        if(totalStarCt >= Data_Manager.STAR_INTERVAL)
        {
            description.text = LeanLocalization.GetTranslationText("MAIN_06");
            btnOpen.interactable = true;
            boxAnim.SetTrigger("get");
        } 
        else
        {
            btnOpen.interactable = false;
            description.text = LeanLocalization.GetTranslationText("MAIN_05");
            boxAnim.SetTrigger("off");
        }
    }

    public void RewardOpen()
    {
        // Recomputed here rather than relying on the button state, so nothing opens with fewer
        // stars than one interval.
        int totalStarCt = PlayerData.instance.totalStar - PlayerData.instance.usedStar;
        int boxCt = totalStarCt / Data_Manager.STAR_INTERVAL;
        if (boxCt >0 )
        {
            Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
            Data_Manager.Instance.m_Button_Manager.m_RandomGiftPopup.SetActive(true);
        }
    }
}
