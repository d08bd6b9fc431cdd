using UnityEngine;
using UnityEngine.Purchasing;
using System.Runtime.InteropServices;

public class InApp_Manager : MonoBehaviour, IStoreListener{

#if UNITY_EDITOR

#elif UNITY_IOS
	[DllImport("__Internal")]
	private static extern bool CheckReceipt();
#endif

	////////////根据google play内购的商品名称进行设置
	public const string productId1 = "gold_2500";
	public const string productId2 = "gold_7000";
	public const string productId3 = "gold_20000";
	public const string productId4 = "gold_50000";
	public const string productId5 = "remove_ad";
	public const string productId6 = "music_02";
	public const string productId7 = "music_03";
	public const string productId8 = "music_04";
	public const string productId9 = "music_05";
	public const string productId10 = "gold_300000";

	private string[] productList = new string[] {productId1, productId2, productId3, productId4, productId10, productId5, productId6, productId7, productId8, productId9};

	private static IStoreController storeController = null;
	private static IExtensionProvider extensionProvider;
	private static bool isInitialized = false;

	private bool isRestoreStart = false;
	public static System.Action OnComplete = null;

	void Start(){
		if(!isInitialized){
			isInitialized = true;
			InitializePurchasing();
		}
	}

	public void Init()
	{
	}

	//应用是否完成初始化
	private bool IsInitialized()
	{
		return storeController != null && extensionProvider != null;
	}

	//初始化内购功能
	public void InitializePurchasing()
	{
		//如果已经初始化，则直接退出
		if (IsInitialized()) 
		{
			return;
		}

		//开始初始化
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(productId1, ProductType.Consumable, new IDs(){{productId1, AppleAppStore.Name},{productId1, GooglePlay.Name}});
		builder.AddProduct(productId2, ProductType.Consumable, new IDs(){{productId2, AppleAppStore.Name},{productId2, GooglePlay.Name}});
		builder.AddProduct(productId3, ProductType.Consumable, new IDs(){{productId3, AppleAppStore.Name},{productId3, GooglePlay.Name}});
		builder.AddProduct(productId4, ProductType.Consumable, new IDs(){{productId4, AppleAppStore.Name},{productId4, GooglePlay.Name}});
		builder.AddProduct(productId5, ProductType.NonConsumable, new IDs(){{productId5, AppleAppStore.Name},{productId5, GooglePlay.Name}});
		builder.AddProduct(productId6, ProductType.NonConsumable, new IDs(){{productId6, AppleAppStore.Name},{productId6, GooglePlay.Name}});
		builder.AddProduct(productId7, ProductType.NonConsumable, new IDs(){{productId7, AppleAppStore.Name},{productId7, GooglePlay.Name}});
		builder.AddProduct(productId8, ProductType.NonConsumable, new IDs(){{productId8, AppleAppStore.Name},{productId8, GooglePlay.Name}});
		builder.AddProduct(productId9, ProductType.NonConsumable, new IDs(){{productId9, AppleAppStore.Name},{productId9, GooglePlay.Name}});
		builder.AddProduct(productId10, ProductType.Consumable, new IDs(){{productId10, AppleAppStore.Name},{productId10, GooglePlay.Name}});
	
		UnityPurchasing.Initialize (this, builder);
	}

	//购买支援的物品
	public void BuyProductID(INAPPITEM Item){
		string productId = productList[(int)Item];
		if (Data_Manager.Instance != null)
		{
			Data_Manager.Instance.ShowLoadingIndicator ();
		}

		LeanTween.delayedCall (0.5f, () => 
		{
			try{
				if (IsInitialized ())
				{
					UnityEngine.Purchasing.Product product = storeController.products.WithID (productId);
					if (product != null && product.availableToPurchase) {
						Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
						storeController.InitiatePurchase (product);
					} 
					else 
					{
						if (Data_Manager.Instance != null)
						{
							Data_Manager.Instance.HideLoadingIndicator ();
						}

						Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
					}
				} 
				else 
				{
					if (Data_Manager.Instance != null)
					{
						Data_Manager.Instance.HideLoadingIndicator ();
					}

					Debug.Log ("BuyProductID FAIL. Not initialized.");
				}
			}catch(System.Exception e)
			{
				if (Data_Manager.Instance != null)
				{
					Data_Manager.Instance.HideLoadingIndicator ();
				}
				Debug.Log ("BuyProductID: FAIL. Exception during purchase. " + e);
			}
		});
	}

	//如果卸载并且重新安装，则回复之前购买过的物品
	public void RestorePurchase()
	{
		if (isRestoreStart)
		{
			return;
		}
		isRestoreStart = true;

		if (!IsInitialized()) 
		{
			isRestoreStart = false;
			Debug.Log ("RestorePurchases FAIL. Not initialized.");
			return;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log ("RestorePurchases started ...");

			if (Data_Manager.Instance != null)
			{
				Data_Manager.Instance.ShowLoadingIndicator ();
			}

			var apple = extensionProvider.GetExtension<IAppleExtensions> ();

			bool restored = false;
			apple.RestoreTransactions((result) => {
				isRestoreStart = false;

				if (Data_Manager.Instance != null)
				{
					Data_Manager.Instance.HideLoadingIndicator ();
				}

				MainSceneScript.Instance.UpdateAdsHeight();

				string resStr = Lean.Localization.LeanLocalization.GetTranslationText("RESTORE_01");
				resStr += "\n\n" + Lean.Localization.LeanLocalization.GetTranslationText("LOCALIMAGE_09");
				Data_Manager.Instance.m_Button_Manager.m_BasicPopup.Open(resStr, BasicPopupType.OK);
				restored = result;
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		} 
		else 
		{
			isRestoreStart = false;
			Debug.Log ("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	//初始化成功以后的操作
	public void OnInitialized (IStoreController sc, IExtensionProvider ep)
	{
		Debug.Log ("OnInitialized : PASS");

		storeController = sc;
		extensionProvider = ep;

		CheckVip ();
	}

	public static void CheckVip()
	{
		if (storeController == null)
		{
			return;
		}

		UnityEngine.Purchasing.Product[] list = storeController.products.all;
		for(int i = 0; i < list.Length; ++i)
		{
			UnityEngine.Purchasing.Product item = list [i];
			if (item != null) 
			{
				if (item.hasReceipt == true && IsReceiptValid (item.receipt)) 
				{
					PlayerData.instance.SetExtraItem ("vip", 1);
					break;
				}
			}
		}
	}

	private static bool IsReceiptValid(string receipt)
	{
		try
		{
			var validator = new UnityEngine.Purchasing.Security.CrossPlatformValidator (UnityEngine.Purchasing.Security.GooglePlayTangle.Data(), UnityEngine.Purchasing.Security.AppleTangle.Data(), Application.identifier);
			validator.Validate(receipt);
			return true;
		}
		catch (UnityEngine.Purchasing.Security.IAPSecurityException)
		{
			Debug.Log("Invalid receipt, not granting vip");
			return false;
		}
	}

	//初始化失败的操作
	public void OnInitializeFailed (InitializationFailureReason reason)
	{
		Debug.Log ("OnInitializeFailed InitializationFailureReason:" + reason);
	}

	//购买商品的过程
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		bool validPurchase = true;
		var validator = new UnityEngine.Purchasing.Security.CrossPlatformValidator (UnityEngine.Purchasing.Security.GooglePlayTangle.Data(), UnityEngine.Purchasing.Security.AppleTangle.Data(), Application.identifier);
		try
		{
			// On Google Play, result has a single product ID.
			// On Apple stores, receipts contain multiple products.
			var result = validator.Validate(args.purchasedProduct.receipt);
			// For informational purposes, we list the receipt(s)
			Debug.Log("Receipt is valid. Contents:");
			UnityEngine.Purchasing.Security.IPurchaseReceipt lastData = null;
			foreach (UnityEngine.Purchasing.Security.IPurchaseReceipt productReceipt in result) {
				lastData = productReceipt;
				Debug.Log(productReceipt.productID + " : " + productReceipt.purchaseDate + " : " + productReceipt.transactionID);
			}
		}
		catch (UnityEngine.Purchasing.Security.IAPSecurityException)
		{
			Debug.Log("Invalid receipt, not unlocking content");
			validPurchase = false;
		}

		if (Data_Manager.Instance != null)
		{
			Data_Manager.Instance.HideLoadingIndicator ();
		}

		if (validPurchase == true) 
		{
			//购买成功
			PurchaseItem(args.purchasedProduct.definition.id);
			UnityEngine.Purchasing.Product product = storeController.products.WithStoreSpecificID (args.purchasedProduct.definition.storeSpecificId);
			Native_Manager.PurchaseLog (product.definition.storeSpecificId, args.purchasedProduct.definition.id, GetItemCategory(product.definition.storeSpecificId), 1, System.Convert.ToDouble(product.metadata.localizedPrice), product.metadata.isoCurrencyCode, product.transactionID);
			if (OnComplete != null) 
			{
				OnComplete ();
				OnComplete = null;
			}
		}

		return PurchaseProcessingResult.Complete;
	}

	private static string GetItemCategory(string itemID)
	{
		string temp = itemID;
		switch (itemID) 
		{
		case productId1:
		case productId2:
		case productId3:
		case productId4:
		case productId10:
			temp = "GOLD";
			break;
			
		case productId5:
			temp = "RemoveAD";
			break;

		case productId6:
		case productId7:
		case productId8:
		case productId9:
			temp = "MUSIC";
			break;
		}

		return temp;
	}

	private static void PurchaseItem(string itemID)
	{
		int tempGold = 0;

		#region 购买功能完成以后会执行的动作（添加金币，音乐等）
		switch (itemID) 
		{
		case productId1:
			tempGold = 2500;
			break;
		case productId2:
			tempGold = 7000;
			break;
		case productId3:
			tempGold = 20000;
			break;
		case productId4:
			tempGold = 50000;
			break;
		case productId10:
			tempGold = 300000;
			break;
		case productId5:
			PlayerPrefs.SetInt("RemoveAds", 1);
			break;
		case productId6:
			PlayerData.instance.AddMusicItem("ALBUM_2");
			PlayerData.instance.SetExtraItem("MUSIC_02_PIECE", 20);
			break;
		case productId7:
			PlayerData.instance.AddMusicItem("ALBUM_3");
			PlayerData.instance.SetExtraItem("MUSIC_03_PIECE", 20);
			break;
		case productId8:
			PlayerData.instance.AddMusicItem("ALBUM_4");
			break;
		case productId9:
			PlayerData.instance.AddMusicItem("ALBUM_5");
			break;
		}

		// 设置vip为true
		PlayerData.instance.SetExtraItem ("vip", 1);
		#endregion

		#region 统计数据
		Data_Manager.FBLog ("PurchasItem_" + itemID);
		if (Data_Manager.Instance != null)
		{
			Data_Manager.Instance.AddCoinData (tempGold);
		}
		#endregion
	}

	//购买失败的操作
	public void OnPurchaseFailed (UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
	{
		if (Data_Manager.Instance != null)
		{
			Data_Manager.Instance.HideLoadingIndicator ();
		}
		Debug.Log (string.Format ("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}

	//获取对应的支持项目
	public UnityEngine.Purchasing.Product GetProduct(INAPPITEM Item)
	{
		if (IsInitialized ()) 
		{
			string itemKey = productList [(int)Item];
			return storeController.products.WithID (itemKey);
		}

		return null;
	}

	#region 单例
	private static InApp_Manager _instance;
	public static InApp_Manager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject ("InApp_Manager");
				DontDestroyOnLoad (obj);
				_instance = obj.AddComponent<InApp_Manager> ();
			}
			return _instance;
		}
	}
	#endregion
}
