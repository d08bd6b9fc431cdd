/*
 * Fills the reward panel used for day indices 0–4 with labels and gold for today, the next day and
 * day 7, plus a countdown to day 7. It also shows one background per remaining day before day 5.
 * Double is reached through the popup's SendMessage after a rewarded video and enlarges and
 * recolours today's amount.
 */
using UnityEngine;

using TMPro;

public class DailyRewardType1 : MonoBehaviour
{
    public TextMeshProUGUI today;
    public TextMeshProUGUI nextday;
    public TextMeshProUGUI day7;

    public TextMeshProUGUI todayGold;
    public TextMeshProUGUI nextdayGold;
    public TextMeshProUGUI day7Gold;

    public TextMeshProUGUI day7Text;

    public GameObject[] nextDayBGS;

    int[] getCoinNumArray;

    void OnEnable()
    {
        getCoinNumArray = new int[7]
        {
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_01"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_02"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_03"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_04"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_05"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_06"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_07"]
        };

        today.text = string.Format(Lean.Localization.LeanLocalization.GetTranslation("DAILY_05").Text, PlayerData.instance.dailyRewardTime + 1);
        // Labels are 1-based, so index 0 reads as day 1 and the next day as day 2.
        nextday.text = string.Format(Lean.Localization.LeanLocalization.GetTranslation("DAILY_05").Text, PlayerData.instance.dailyRewardTime + 2);
        day7.text = string.Format(Lean.Localization.LeanLocalization.GetTranslation("DAILY_05").Text, 7);
        // Days remaining until the seventh; for example, index 2 gives 4.
        day7Text.text = string.Format(Lean.Localization.LeanLocalization.GetTranslation("DAILY_07").Text, 6 - PlayerData.instance.dailyRewardTime);

        todayGold.text = getCoinNumArray[PlayerData.instance.dailyRewardTime].ToString();
        // Index + 1 stays within the array only because this panel is used for indices 0–4, giving
        // 1–5.
        nextdayGold.text = getCoinNumArray[PlayerData.instance.dailyRewardTime + 1].ToString();
        day7Gold.text = getCoinNumArray[6].ToString();


        // All four backgrounds are cleared first, then the first 4 − index are turned on. Index 1
        // shows three, and index 4 shows none.
        for (int i = 0; i < 4; i++)
        {
            nextDayBGS[i].SetActive(false);
        }
        for (int i = 0; i < 4 - PlayerData.instance.dailyRewardTime; i++)
        {
            nextDayBGS[i].SetActive(true);
        }
    }

    public void Double()
    {
        if (gameObject.activeInHierarchy)
        {
            Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.STARGOLDBONUS, todayGold.transform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, false);

            // A punch tween toward 3× over one second, followed by an endless ping-pong toward
            // 1.3× every 0.2 seconds.
            LeanTween.scale(todayGold.gameObject, new Vector3(3.0f, 3.0f, 1.0f), 1.0f).setEasePunch().setOnComplete(delegate ()
            {
                LeanTween.scale(todayGold.gameObject, new Vector3(1.3f, 1.3f, 1.0f), 0.2f).setLoopPingPong();
            }
            );

            // The doubled amount is recomputed from the same day index Close later uses with
            // getGold × 2.
            todayGold.text = "<color=#FFD940FF>" + (getCoinNumArray[PlayerData.instance.dailyRewardTime] * 2) + "</color>";

        }
    }
}
