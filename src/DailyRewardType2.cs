/*
 * Fills the reward panel used for day index 5 with the day 6 and day 7 labels and their gold
 * amounts, read straight from the game settings. Double is called by the popup after a rewarded
 * video and highlights the day 6 amount.
 */
using UnityEngine;

using TMPro;

public class DailyRewardType2 : MonoBehaviour
{
    public TextMeshProUGUI day6;
    public TextMeshProUGUI day7;

    public TextMeshProUGUI day6Gold;
    public TextMeshProUGUI day7Gold;

    void OnEnable()
    {
        day6.text = string.Format(Lean.Localization.LeanLocalization.GetTranslation("DAILY_05").Text, 6);
        day7.text = string.Format(Lean.Localization.LeanLocalization.GetTranslation("DAILY_05").Text, 7);

        day6Gold.text = Data_Manager.Instance.gameSettingDict["GOLD_DAILY_06"].ToString();
        day7Gold.text = Data_Manager.Instance.gameSettingDict["GOLD_DAILY_07"].ToString();
    }

    public void Double()
    {
        // Does nothing when this panel or any parent is inactive, so only the shown panel reacts.
        if (gameObject.activeInHierarchy)
        {
            Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.STARGOLDBONUS, day6Gold.transform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, false);

            LeanTween.scale(day6Gold.gameObject, new Vector3(3.0f, 3.0f, 1.0f), 1.0f).setEasePunch().setOnComplete(delegate ()
            {
                LeanTween.scale(day6Gold.gameObject, new Vector3(1.3f, 1.3f, 1.0f), 0.2f).setLoopPingPong();
            }
            );

            // Matches the getGold × 2 that Close credits for index 5, which comes from
            // GOLD_DAILY_06.
            day6Gold.text = "<color=#FFD940FF>" + (Data_Manager.Instance.gameSettingDict["GOLD_DAILY_06"] * 2) + "</color>";
        }
    }
}
