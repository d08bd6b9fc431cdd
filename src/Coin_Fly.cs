/*
 * Moves a reward icon to a target local position with an accelerating ease, then optionally plays
 * a gold effect and updates coin data before destroying itself. SetType picks the sprite and
 * SetDes starts the flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Coin_Fly : MonoBehaviour {

	public Sprite[] rewardType;
	public Image mainImage;

	Transform thisTransform;

	int m_GetCoin;
	bool isCoinUpdate;

	void Start(){
		thisTransform = transform;
	}
	public void SetType(int rewardIdx){
		mainImage.sprite = rewardType[rewardIdx];
		// Reward types 6 and 7 get a 120x120 size; the others take the sprite's size.
		if(rewardIdx == 6 || rewardIdx == 7)
			mainImage.rectTransform.sizeDelta = new Vector2(120, 120);
		else
			mainImage.SetNativeSize();
	}

	public void SetDes(Vector3 DesPos, int getCoin, bool coinUpdate = true){
		isCoinUpdate = coinUpdate;
		m_GetCoin = getCoin;
		StartCoroutine("CoinMove", DesPos);
	}
	IEnumerator CoinMove(Vector3 DesPos){
		if(thisTransform == null){
			thisTransform = transform;
		}
		float speed = 0.0f;
		float time = 0f;

		while(true){
			thisTransform.localPosition = Vector3.Lerp(thisTransform.localPosition, DesPos, speed);
			if (Mathf.Abs(thisTransform.localPosition.x - DesPos.x) <= 2.5f) {
				if (Mathf.Abs(thisTransform.localPosition.y - DesPos.y) <= 2.5f) {

					if (isCoinUpdate){
						// DesPos is local to the parent, so it is converted to world space for the
						// effect.
						Vector3 globalEffectPos = thisTransform.parent.TransformPoint(DesPos);
						Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.STARGOLDBONUS, globalEffectPos, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, false);

						Data_Manager.Instance.AddCoin(0);
					}
					Destroy (gameObject);
					yield break;
				}
			}
			yield return new WaitForEndOfFrame ();
			time += Time.deltaTime;
			// Exponential ease-in: the lerp factor 2^(10(t-1)) is about 0.001 at t=0, 0.03 at
			// t=0.5 and 1 at t=1, so the icon lands on the target once about one second has
			// passed.
			speed = Mathf.Pow (2, 10 * (time / 1f - 1));
		}
	}
}
