/*
 * Sells one item type chosen by SetItem. SetItem shows only the matching preview, looks up that
 * item's price in the game settings and refreshes the gold label. OnBuy, hooked to the buy button
 * once in Awake, charges the price and grants four of the item, then updates the item count in the
 * current mode's top bar. When the coin balance is short, OnBuy opens the coin store instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemStorePopup : MonoBehaviour
{
    public GameObject[] items;
    public Button buyButton;

    public TextMeshProUGUI buyPrice;
    public TextMeshProUGUI goldCount;

    /// <summary>
    /// −1 means no item has been chosen yet, and OnBuy does nothing until SetItem runs.
    /// </summary>
    private int currentType = -1;
    private int currentPrice = -1;

    void Awake()
    {
        // Awake runs once per component, so the listener is added a single time rather than on
        // every enable.
        buyButton.onClick.AddListener(OnBuy);
    }

    void OnEnable()
    {
        Data_Manager.GA_LOG_SCREEN("ItemStorePopup");
        Data_Manager.FBLog("OpenPopup_ItemShop");
    }

    public void OnBuy()
    {
        if (currentType > -1)
        {
            // For example, with a price of 300 and 250 coins the store popup opens and nothing is
            // bought.
            if (PlayerData.instance.Coin >= currentPrice)
            {
                Data_Manager.FBLog("BuyItem_Item" + currentType);

                Data_Manager.Instance.Play_SFX(SFX.COIN_SOUND);
                // Four of the item are added before the coins are deducted.
                PlayerData.instance.AddItem(currentType, 4);
                Data_Manager.Instance.UseCoin(currentPrice);

                // Classic mode updates the classic top bar, and every other mode updates the stage
                // top bar.
                if (MainSceneScript.mode == GameMode.Classic)
                {
                    Data_Manager.Instance.m_TopInfo_Classic.ItemCountUpdate(currentType);
                }
                else
                {
                    Data_Manager.Instance.m_TopInfo_Stage.ItemCountUpdate(currentType);
                }

            }
            else
            {
                Data_Manager.Instance.ShowStorePopup();
            }
        }
    }

    public void SetItem(int type)
    {
        currentType = type;

        for (int i = 0; i < items.Length; i++)
        {
            if (i == type)
            {
                items[i].SetActive(true);
            }
            else
            {
                items[i].SetActive(false);
            }
        }

        int price = 0;

        // Types 0–4 each map to their own price key.
        if (type == 0)
        {
            price = Data_Manager.Instance.gameSettingDict["ITEM_SHUFFLE"];
        }
        else if (type == 1)
        {
            price = Data_Manager.Instance.gameSettingDict["ITEM_DEL_2"];
        }
        else if (type == 2)
        {
            price = Data_Manager.Instance.gameSettingDict["ITEM_DEL_4"];
        }
        else if (type == 3)
        {
            price = Data_Manager.Instance.gameSettingDict["ITEM_MOVE"];
        }
        else if (type == 4)
        {
            price = Data_Manager.Instance.gameSettingDict["ITEM_REMOVE"];
        }

        currentPrice = price;
        buyPrice.text = price.ToString();

        UpdateGoldCount();
    }

    public void UpdateGoldCount()
    {
        goldCount.text = PlayerData.instance.Coin.ToString();
    }
}
