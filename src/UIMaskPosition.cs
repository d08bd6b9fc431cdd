/*
 * Places this UI element over a background cell chosen by x and y. It converts the cell's world
 * position through the game camera to screen space, then through the UI camera back to world
 * space. This runs on each enable and from the context menu.
 */
using UnityEngine;

public class UIMaskPosition : MonoBehaviour {

	public Vector2 offset;
	public int x = -1, y = -1;

	void OnEnable() {
		doPosition ();
	}

	[ContextMenu("Position")]
	public void doPosition() {
		// If either index is -1, the element stays where it is.
		if (x > -1 && y > -1) {
			Vector3 pos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[x, y].transform.position;
			RectTransform rt = GetComponent<RectTransform> ();
			pos = MainSceneScript.Instance.camGame.WorldToScreenPoint (pos);
			pos = MainSceneScript.Instance.camUI.ScreenToWorldPoint (pos);
			pos.z = 0;
			rt.transform.position = pos + (Vector3)offset;
		}
	}

	static public Vector2 WorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 position) {
		// Viewport coordinates run 0–1, so scaling them by sizeDelta and subtracting the pivot
		// share gives a position relative to the canvas pivot.
		Vector2 canvasPosition = camera.WorldToViewportPoint(position);
		canvasPosition.x *= canvas.sizeDelta.x;
		canvasPosition.y *= canvas.sizeDelta.y;
		
		canvasPosition.x -= canvas.sizeDelta.x * canvas.pivot.x;
		canvasPosition.y -= canvas.sizeDelta.y * canvas.pivot.y;
		canvasPosition.x *= camera.aspect;
		
		return canvasPosition;
	}
}
