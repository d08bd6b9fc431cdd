/*
 * Attaches a child transform under a target with an identity local transform, then puts the child
 * and its whole hierarchy on the target's layer.
 */
using UnityEngine;

public class GameUtility : MonoBehaviour
{
	public static void AddChildToTarget(Transform target, Transform child)
	{
		child.parent = target;
		child.localScale = Vector3.one;
		child.localPosition = Vector3.zero;
		child.localEulerAngles = Vector3.zero;

		ChangeChildLayer(child, target.gameObject.layer);
	}

	public static void ChangeChildLayer(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		for(int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			child.gameObject.layer = layer;
			// The recursive call covers grandchildren and deeper, so every descendant at any depth
			// ends up on the layer.
			ChangeChildLayer(child, layer);
		}
	}
}
