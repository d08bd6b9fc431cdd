/*
 * One frame after enabling, copies the mask's size and anchored position onto this RectTransform,
 * and raises onPointerClick on each press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class UIMaskTouch : MonoBehaviour, IPointerDownHandler {

	public RectTransform maskTransform;

	public System.Action onPointerClick;

	void OnEnable() {
		if(maskTransform)
			StartCoroutine (SetPositionMask ());
	}

	IEnumerator SetPositionMask() {
		yield return 0;
		
		RectTransform rt = this.GetComponent<RectTransform> ();
		rt.sizeDelta = maskTransform.sizeDelta;
		rt.anchoredPosition = maskTransform.anchoredPosition;
	}

	public void OnPointerDown(PointerEventData eventData) {
		// Fires on press rather than release; UITutorial assigns it for touch-zone steps.
		if (onPointerClick != null)
			onPointerClick ();
	}
}
