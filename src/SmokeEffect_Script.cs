/*
 * A smoke puff that starts at a random scale and rotation, drifts toward the offset given to
 * SetDirection and fades out, then destroys itself.
 */
using System.Collections;
using UnityEngine;

public class SmokeEffect_Script : MonoBehaviour {

	//---- 랜덤생성
	float randX;
	float randY;
	float randSize;
	float randAngle;
	Vector3 DesPos;
	Color DesColor;

	//---- 기본정보
	Transform thisTransform;
	public SpriteRenderer thisSpriteRenderer;

	void Start () {
		thisTransform = transform;
		DesColor = new Color(thisSpriteRenderer.color.r, thisSpriteRenderer.color.g, thisSpriteRenderer.color.b, 0);

		//---- 사이즈 설정
		randSize = Random.Range(0.6f, 1f);
		thisTransform.localScale = new Vector3(randSize, randSize, randSize);

		//---- 각도 설정
		randAngle = Random.Range(0f, 359f);
		thisTransform.rotation = Quaternion.Euler(new Vector3(0f, 0f, randAngle));

		StartCoroutine("AnimStart");
	}
	/// <summary>
	/// The target is offset from the current local position; if this is never called, DesPos stays
	/// zero and the puff drifts to the local origin.
	/// </summary>
	public void SetDirection(float x, float y){
		//---- 방향설정
		if(thisTransform == null){
			thisTransform = transform;
		}
		randX = x;
		randY = y;
		DesPos = new Vector3(thisTransform.localPosition.x + randX, thisTransform.localPosition.y + randY, thisTransform.localPosition.z);
	}

	IEnumerator AnimStart () {
		while (true) {
			thisTransform.localPosition = Vector3.Lerp(thisTransform.localPosition, DesPos, 0.2f);
			thisSpriteRenderer.color = Color.Lerp(thisSpriteRenderer.color, DesColor, 0.2f);
			// Each 0.02 s step removes 20% of the remaining alpha, so from an alpha of 1 it drops
			// to 0.1 or below after 11 steps, about 0.22 s.
			if (thisSpriteRenderer.color.a <= 0.1f) {
				break;
			}
			yield return new WaitForSeconds (0.02f);
		}

		Destroy(gameObject);
	}
}
