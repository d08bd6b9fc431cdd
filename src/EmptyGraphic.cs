/*
 * A UI Graphic that draws nothing: it clears its mesh but keeps its rect, so it can still serve as
 * a raycast target.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmptyGraphic : Graphic
{
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();
	}
}
