/*
 * Runs a gift-box reward popup. Enabling it records the current total play time as the last gift
 * time and plays the mode's intro animation. ShowRewardGift plays a rewarded video only when one
 * is loaded, and sets ContinueSuccess as the success callback. ContinueSuccess draws one weighted
 * prize from randomBoxData, shows it, grants it, saves, and opens the box. It also hooks GetReward
 * to the popup's close event, so closing the popup refreshes the top bar's item counts.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Weighted_Randomizer;

public class RewardGiftPopup : MonoBehaviour
{
	public Animator gifboxAnimator;

	public GameObject btnClose;

	public GameObject btnAdView;

	public GameObject getContents;

	public TextMeshProUGUI itemName;

	public TextMeshProUGUI itemDesc;

	public Image[] itemType1;

	private RandomBoxTable reward;

	private void OnEnable()
	{
		PlayerPrefs.SetInt("LastGiftpopup", PlayerPrefs.GetInt("TotalPlayTime", 0));
		if (MainSceneScript.mode == GameMode.Stage)
		{
			gifboxAnimator.SetTrigger("start");
		}
		else
		{
			gifboxAnimator.SetTrigger("start_classic");
		}
	}

	public void ShowRewardGift()
	{
		if (Ads_Manager.Instance().IsRewardVideoLoaded())
		{
			Data_Manager.Instance.videoState = VIDEO_STATE.CONTINUE;
			Ads_Manager.Instance().OnRewardVideoSucess = ContinueSuccess;
			Ads_Manager.Instance().ShowVideoAds();
		}
	}

	public void ContinueSuccess()
	{
		// The close button is locked and the ad button is hidden, so the prize can be granted only
		// once per open.
		btnClose.GetComponent<Button>().interactable = false;
		btnAdView.SetActive(value: false);
		getContents.SetActive(value: true);
		GetComponent<PopupHelper>().closeEvent.AddListener(GetReward);
		IWeightedRandomizer<int> prizeRandomizer = new DynamicWeightedRandomizer<int>();
		RandomBoxTable[] randomBoxData = Data_Manager.Instance.gamedata.randomBoxData;
		// Indices go in with each entry's normal value as weight. With weights 5, 3 and 2, the
		// first entry comes up half the time. A music piece is left out once the player's count
		// reaches its cap in gameSettingDict: holding 5 against a cap of 5 skips it.
		for (int i = 0; i < randomBoxData.Length; i++)
		{
			if (randomBoxData[i].value == "music_02")
			{
				if (PlayerData.instance.GetExtraItem("MUSIC_02_PIECE") >= Data_Manager.Instance.gameSettingDict["MUSIC_02_PIECE"])
				{
					continue;
				}
			}
			else if (randomBoxData[i].value == "music_03" && PlayerData.instance.GetExtraItem("MUSIC_03_PIECE") >= Data_Manager.Instance.gameSettingDict["MUSIC_03_PIECE"])
			{
				continue;
			}
			prizeRandomizer.Add(i, randomBoxData[i].normal);
		}
		int rewardIndex = prizeRandomizer.NextWithReplacement();
		reward = randomBoxData[rewardIndex];
		// Only the icon whose GameObject name equals the prize's icon_name stays enabled, and
		// every other icon is disabled.
		for (int j = 0; j < itemType1.Length; j++)
		{
			if (itemType1[j].gameObject.name == randomBoxData[rewardIndex].icon_name)
			{
				itemType1[j].enabled = true;
			}
			else
			{
				itemType1[j].enabled = false;
			}
		}
		if (!string.IsNullOrEmpty(randomBoxData[rewardIndex].item_name))
		{
			itemName.text = LeanLocalization.GetTranslationText(randomBoxData[rewardIndex].item_name);
		}
		else
		{
			// With no item_name, the label is a sprite tag followed by the raw value, such as
			// "<sprite=0>100".
			itemName.text = "<sprite=0>" + randomBoxData[rewardIndex].value;
		}
		if (!string.IsNullOrEmpty(randomBoxData[rewardIndex].script))
		{
			itemDesc.text = LeanLocalization.GetTranslationText(randomBoxData[rewardIndex].script);
		}
		else
		{
			itemDesc.text = string.Empty;
		}
		// Item values map to item slots 0 to 4 in order from ITEM_SHUFFLE to ITEM_REMOVE. Music
		// values add one piece. Any other value is parsed with int.Parse as a coin amount.
		if (randomBoxData[rewardIndex].value == "ITEM_SHUFFLE")
		{
			PlayerData.instance.AddItem(0, 1);
		}
		else if (randomBoxData[rewardIndex].value == "ITEM_DEL_2")
		{
			PlayerData.instance.AddItem(1, 1);
		}
		else if (randomBoxData[rewardIndex].value == "ITEM_DEL_4")
		{
			PlayerData.instance.AddItem(2, 1);
		}
		else if (randomBoxData[rewardIndex].value == "ITEM_MOVE")
		{
			PlayerData.instance.AddItem(3, 1);
		}
		else if (randomBoxData[rewardIndex].value == "ITEM_REMOVE")
		{
			PlayerData.instance.AddItem(4, 1);
		}
		else if (randomBoxData[rewardIndex].value == "music_02")
		{
			// A negative stored count is treated as 0, so -1 becomes 1.
			PlayerData.instance.SetExtraItem("MUSIC_02_PIECE", Mathf.Max(PlayerData.instance.GetExtraItem("MUSIC_02_PIECE"), 0) + 1);
		}
		else if (randomBoxData[rewardIndex].value == "music_03")
		{
			PlayerData.instance.SetExtraItem("MUSIC_03_PIECE", Mathf.Max(PlayerData.instance.GetExtraItem("MUSIC_03_PIECE"), 0) + 1);
		}
		else
		{
			Data_Manager.Instance.AddCoin(int.Parse(randomBoxData[rewardIndex].value));
		}
		// The save happens before the open animation, so the prize is stored even if the popup is
		// left before GetReward runs.
		PlayerData.instance.Save();
		gifboxAnimator.SetTrigger("open");
	}

	public void GetReward()
	{
		btnClose.GetComponent<PopupClose>().Close();
		Data_Manager.Instance.Play_SFX(SFX.REWARDCLICK);
		// Classic mode refreshes the classic top bar, and every other mode refreshes the stage top
		// bar.
		if (MainSceneScript.mode == GameMode.Classic)
		{
			Data_Manager.Instance.m_TopInfo_Classic.ItemCountUpdateAll();
		}
		else
		{
			Data_Manager.Instance.m_TopInfo_Stage.ItemCountUpdateAll();
		}
	}
}
