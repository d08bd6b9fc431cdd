/*
 * Fills one day's slot in a daily reward list. It sets the title, the coin amount, the today or
 * normal box, the today effects, and the tomorrow marker. Double then plays a particle effect and
 * a scale punch on the amount, which ends in a looping pulse, and shows twice the coin stored by
 * SetItem. SetItem must run first.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIDailyItem : MonoBehaviour
{
	public TextMeshProUGUI title;

	public TextMeshProUGUI gold;

	public Image boxToday;

	public Image boxNormal;

	public Image tomorrowMark;

	public GameObject effect1;

	public GameObject effect2;

	private int myCoin;

	private void Start()
	{
	}

	public void Close()
	{
		effect1.SetActive(value: false);
		effect2.SetActive(value: false);
	}

	public void Double()
	{
		// Inactive slots skip the effect and keep their amount unchanged.
		if (base.gameObject.activeInHierarchy)
		{
			Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.STARGOLDBONUS, gold.transform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot);
			// The scale punches to 3 over 1 second. When it completes, a 0.2-second ping-pong to
			// 1.3 loops on the amount's object.
			LeanTween.scale(gold.gameObject, new Vector3(3f, 3f, 1f), 1f).setEasePunch().setOnComplete((System.Action)delegate
			{
				LeanTween.scale(gold.gameObject, new Vector3(1.3f, 1.3f, 1f), 0.2f).setLoopPingPong();
			});
			// The doubled amount is wrapped in a colour tag: a coin value of 100 shows as 200.
			gold.text = "<color=#FFD940FF>" + myCoin * 2 + "</color>";
		}
	}

	public void SetItem(int day, int coin, bool today, bool tomorrow)
	{
		myCoin = coin;
		// The day-formatted title is written first and replaced by the DAILY_06 text when the slot
		// is today.
		title.text = string.Format(LeanLocalization.GetTranslation("DAILY_05").Text, day);
		gold.text = coin.ToString();
		if (today)
		{
			title.text = LeanLocalization.GetTranslation("DAILY_06").Text;
			boxToday.enabled = true;
			boxNormal.enabled = false;
			effect1.SetActive(value: true);
			effect2.SetActive(value: true);
		}
		else
		{
			boxToday.enabled = false;
			boxNormal.enabled = true;
			effect1.SetActive(value: false);
			effect2.SetActive(value: false);
		}
		if (tomorrow)
		{
			tomorrowMark.gameObject.SetActive(value: true);
		}
		else
		{
			tomorrowMark.gameObject.SetActive(value: false);
		}
	}
}
