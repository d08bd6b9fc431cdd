/*
 * Runs one chest slot. Create resets it and starts its animation. Reward draws a prize by weight
 * for the slot's box type, shows its icon and amount, and triggers the open animation.
 * RewardComplete later grants the drawn prize to the player and clears it. IsChestOpenEnd reports
 * when the open animation reaches End, or at once while forceSkip is set, which the popup sets
 * when an ad fails.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RandomBoxItem : MonoBehaviour
{
    public RandomBoxType boxType;
    public Animator randomAnim;

    public Image[] itemType1;
    public TextMeshProUGUI goldCount;

    public RandomBoxTable reward;

    /// <summary>
    /// Coins drawn by Reward since the last Create; the popup sums this across its three slots.
    /// </summary>
    public int lastRewardGold;
    public bool forceSkip; 

    public void Create()
    {
        randomAnim.SetTrigger("start");
        forceSkip = false;
        lastRewardGold = 0;
        reward = null;
    }

    public void Disconnect()
    {
        randomAnim.SetTrigger("disconnect");
    }

    public bool IsChestOpenEnd()
    {
        if(forceSkip)
        {
            return true;
        }
        return randomAnim.GetCurrentAnimatorStateInfo(0).IsName("End");
    }

    public void Reward()
    {
        Weighted_Randomizer.IWeightedRandomizer<int> prizeRandomizer = new Weighted_Randomizer.DynamicWeightedRandomizer<int>();
        RandomBoxTable[] boxTable = Data_Manager.Instance.gamedata.randomBoxData;
        int listSize = boxTable.Length;
        // A music reward is left out of the draw once the player owns the configured number of its
        // pieces.
        for (int p = 0; p < listSize; p++)
        {
            if (boxTable[p].value == "music_02")
            {
                if (PlayerData.instance.GetExtraItem("MUSIC_02_PIECE") >= Data_Manager.Instance.gameSettingDict["MUSIC_02_PIECE"])
                {
                    continue;
                }
            }
            else if (boxTable[p].value == "music_03")
            {
                if (PlayerData.instance.GetExtraItem("MUSIC_03_PIECE") >= Data_Manager.Instance.gameSettingDict["MUSIC_03_PIECE"])
                {
                    continue;
                }
            }
            // Each entry's weight comes from the table column that matches this slot's type.
            switch (boxType)
            {
                case RandomBoxType.Normal:
                    prizeRandomizer.Add(p, boxTable[p].normal);
                    break;
                case RandomBoxType.AdView:
                    prizeRandomizer.Add(p, boxTable[p].ads);
                    break;
                case RandomBoxType.VIP:
                    prizeRandomizer.Add(p, boxTable[p].vip);
                    break;
            }
        }
        // The index is into boxTable, not into the filtered set, because entries are added by their
        // table index p.
        int rewardIndex = prizeRandomizer.NextWithReplacement();
        reward = boxTable[rewardIndex];
        for (int i = 0; i < itemType1.Length; i++)
        {
            if (itemType1[i].gameObject.name == boxTable[rewardIndex].icon_name)
            {
                itemType1[i].enabled = true;
            }
            else
            {
                itemType1[i].enabled = false;
            }
        }
        if (string.IsNullOrEmpty(boxTable[rewardIndex].item_name))
        {
            goldCount.enabled = true;
            goldCount.text = boxTable[rewardIndex].value;
            // A coin value must parse as an integer; it is added to lastRewardGold rather than
            // replacing it.
            lastRewardGold += int.Parse(boxTable[rewardIndex].value);
        }
        else
        {
            goldCount.enabled = false;
        }
        randomAnim.SetTrigger("open");
    }

    public void RewardComplete()
    {
        if(reward == null)
        {
            return;
        }
        // Known item codes map to item slots 0 to 4, and music codes add one piece; any other
        // value is treated as a coin amount and must parse as an integer.
        if (reward.value == "ITEM_SHUFFLE")
        {
            PlayerData.instance.AddItem(0);
        }
        else if (reward.value == "ITEM_DEL_2")
        {
            PlayerData.instance.AddItem(1);
        }
        else if (reward.value == "ITEM_DEL_4")
        {
            PlayerData.instance.AddItem(2);
        }
        else if (reward.value == "ITEM_MOVE")
        {
            PlayerData.instance.AddItem(3);
        }
        else if (reward.value == "ITEM_REMOVE")
        {
            PlayerData.instance.AddItem(4);
        }
        else if (reward.value == "music_02")
        {
            PlayerData.instance.SetExtraItem("MUSIC_02_PIECE", Mathf.Max(PlayerData.instance.GetExtraItem("MUSIC_02_PIECE"), 0) + 1);
        }
        else if (reward.value == "music_03")
        {
            PlayerData.instance.SetExtraItem("MUSIC_03_PIECE", Mathf.Max(PlayerData.instance.GetExtraItem("MUSIC_03_PIECE"), 0) + 1);
        }
        else
        {
            Data_Manager.Instance.AddCoinData(int.Parse(reward.value));
        }
        // Clearing reward turns a second call into a no-op, so each draw is granted once.
        reward = null;
    }
}
