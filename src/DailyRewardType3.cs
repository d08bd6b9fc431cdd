/*
 * Fills the reward panel used for day index 6 with the day 7 label and its gold amount. Double,
 * called by the popup after a rewarded video, plays the bonus effect and shows twice the
 * GOLD_DAILY_07 amount in a highlight colour.
 */
using UnityEngine;

using TMPro;

public class DailyRewardType3 : MonoBehaviour
{
    public TextMeshProUGUI day7;

    public TextMeshProUGUI day7Gold;

    void OnEnable()
    {
        day7.text = string.Format(Lean.Localization.LeanLocalization.GetTranslation("DAILY_05").Text, 7);

        day7Gold.text = Data_Manager.Instance.gameSettingDict["GOLD_DAILY_07"].ToString();
    }

    public void Double()
    {
        if (gameObject.activeInHierarchy)
        {
            Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.STARGOLDBONUS, day7Gold.transform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, false);

            // Uses the same punch-then-ping-pong scaling as the other panels.
            LeanTween.scale(day7Gold.gameObject, new Vector3(3.0f, 3.0f, 1.0f), 1.0f).setEasePunch().setOnComplete(delegate ()
            {
                LeanTween.scale(day7Gold.gameObject, new Vector3(1.3f, 1.3f, 1.0f), 0.2f).setLoopPingPong();
            }
            );

            day7Gold.text = "<color=#FFD940FF>" + (Data_Manager.Instance.gameSettingDict["GOLD_DAILY_07"] * 2) + "</color>";
        }
    }
}
