/*
 * Runs the shop popup. On open, it shows VIP or non-VIP art, logs the screen view, and shows the
 * remove-ads button only while the RemoveAds preference is 0. Each purchase method registers a
 * handler in the in-app manager's static OnComplete before requesting the product. Coin packs
 * register OnComplete, and ad removal registers OnCompleteRemoveAd. Disabling the popup clears
 * that field.
 */
using UnityEngine;

public class StorePopup : MonoBehaviour
{
	public GameObject removeBtn;

	public GameObject vip;

	public GameObject vip_off;

	private void OnDisable()
	{
		// Clearing the static callback keeps a handler bound to this popup from staying registered
		// after it closes.
		InApp_Manager.OnComplete = null;
	}

	private void OnEnable()
	{
		// A vip extra-item value above -1 counts as VIP, so 0 and up show the VIP art.
		if (PlayerData.instance.GetExtraItem("vip") > -1)
		{
			vip.SetActive(value: true);
			vip_off.SetActive(value: false);
		}
		else
		{
			vip.SetActive(value: false);
			vip_off.SetActive(value: true);
		}
		Data_Manager.GA_LOG_SCREEN("StorePopup");
		Data_Manager.FBLog("OpenPopup_Shop");
		UpdateBtn();
	}

	public void UpdateBtn()
	{
		removeBtn.SetActive(PlayerPrefs.GetInt("RemoveAds", 0) == 0);
	}

	public void OnComplete()
	{
		// If the stage contents are active, the coin gain runs through GetCoinMainScreen.
		// Otherwise, the coin sound plays and AddCoin is called with 0. Either way, the popup then
		// closes.
		if (MainSceneScript.Instance.stageContents.activeInHierarchy)
		{
			Data_Manager.Instance.GetCoinMainScreen(0, 10);
		}
		else
		{
			Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);
			Data_Manager.Instance.AddCoin(0);
		}
		PopupHelper.Close();
	}

	public void OnCompleteRemoveAd()
	{
		UpdateBtn();
		MainSceneScript.Instance.UpdateAdsHeight();
		PopupHelper.Close();
	}

	public void Purchase2500()
	{
		InApp_Manager.OnComplete = OnComplete;
		InApp_Manager.Instance.BuyProductID(INAPPITEM.ITEM_2500);
	}

	public void Purchase7000()
	{
		InApp_Manager.OnComplete = OnComplete;
		InApp_Manager.Instance.BuyProductID(INAPPITEM.ITEM_7000);
	}

	public void Purchase20000()
	{
		InApp_Manager.OnComplete = OnComplete;
		InApp_Manager.Instance.BuyProductID(INAPPITEM.ITEM_20000);
	}

	public void Purchase50000()
	{
		InApp_Manager.OnComplete = OnComplete;
		InApp_Manager.Instance.BuyProductID(INAPPITEM.ITEM_50000);
	}

	public void Purchase300000()
	{
		InApp_Manager.OnComplete = OnComplete;
		InApp_Manager.Instance.BuyProductID(INAPPITEM.ITEM_300000);
	}

	public void RemoveAds()
	{
		InApp_Manager.OnComplete = OnCompleteRemoveAd;
		InApp_Manager.Instance.BuyProductID(INAPPITEM.REMOVE_ADS);
	}
}
