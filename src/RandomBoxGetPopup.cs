/*
 * Shows the result of one opened chest. It activates the icon whose name matches the reward's icon
 * name and fills the name and description from localization or from the raw value. For the two
 * music rewards it also shows a piece counter. Accepting closes it and sets the parent popup's
 * continueNext flag, which lets the parent's waiting coroutine move on to the next chest.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;
using UnityEngine.Events;
using DG.Tweening;

public class RandomBoxGetPopup : MonoBehaviour
{
    public Button btnAccept;
    public TextMeshProUGUI itemName;
    public TextMeshProUGUI itemDesc;
    public TextMeshProUGUI itemMusicDesc;
    public GameObject[] itemType1;

    public RandomBoxPopup randomboxPopup;
    public PopupClose popupClose;

    void Awake()
    {
        btnAccept.onClick.AddListener(Close);
    }

    public void OpenGetPopup(RandomBoxTable reward, RandomBoxPopup parentPopup)
    {
        randomboxPopup = parentPopup;
        gameObject.SetActive(true);

        // Every icon except the one named like reward.icon_name is hidden; if none match, all are
        // hidden.
        for(int i=0;i<itemType1.Length;i++)
        {
            if(itemType1[i].name == reward.icon_name)
            {
                itemType1[i].SetActive(true);
            }
            else
            {
                itemType1[i].SetActive(false);
            }
        }
        if(string.IsNullOrEmpty(reward.item_name) == false)
        {
            itemName.text = LeanLocalization.GetTranslationText(reward.item_name);
        }
        else
        {
            // A reward without an item name is a coin amount, shown as sprite 0 followed by the
            // value string.
            itemName.text = "<sprite=0>"+reward.value;
        }

        if(string.IsNullOrEmpty(reward.script) == false)
        {
            itemDesc.text = LeanLocalization.GetTranslationText(reward.script);
        }
        else
        {
            itemDesc.text = string.Empty;
        }
        if (reward.value == "music_02")
        {
            itemMusicDesc.enabled = true;
            // The counter shows the count as it will be after this reward, since RewardComplete
            // adds the piece later; with 2 owned of 5 it shows 3/5, capped at the total.
            int musicCount = Mathf.Max(PlayerData.instance.GetExtraItem("MUSIC_02_PIECE"), 0) + 1;
            musicCount = Mathf.Max(musicCount, 0);
            int musicTotal = Data_Manager.Instance.gameSettingDict["MUSIC_02_PIECE"];
            musicCount = Mathf.Min(musicCount, musicTotal);

            itemMusicDesc.text = musicCount + "/" + musicTotal;
            
            
            // When this piece completes the set, the description is replaced with the BOX_08 text.
            if(musicCount >= musicTotal)
            {
                itemDesc.text = LeanLocalization.GetTranslationText("BOX_08");
            }
        }
        else if (reward.value == "music_03")
        {
            itemMusicDesc.enabled = true;
            int musicCount = Mathf.Max(PlayerData.instance.GetExtraItem("MUSIC_03_PIECE"), 0) + 1;
            musicCount = Mathf.Max(musicCount, 0);
            int musicTotal = Data_Manager.Instance.gameSettingDict["MUSIC_03_PIECE"];
            musicCount = Mathf.Min(musicCount, musicTotal);

            itemMusicDesc.text = musicCount + "/" + musicTotal;
            if(musicCount >= musicTotal)
            {
                itemDesc.text = LeanLocalization.GetTranslationText("BOX_08");
            }
        }
        else
        {
            itemMusicDesc.enabled = false;
        }
    }

    public void Close()
    {
        popupClose.Close();
        // This releases the parent's WaitWhile; randomboxPopup must already have been set by
        // OpenGetPopup.
        randomboxPopup.continueNext = true;
    }
}
