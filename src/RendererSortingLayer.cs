/*
 * At Start, applies SortLayer as this object's Renderer sorting order, and fills SortingLayerID
 * from the "Default" layer when it is still -1.
 */
using UnityEngine;

public class RendererSortingLayer : MonoBehaviour {
	
	public int SortLayer;
	public int SortingLayerID = -1;

	void Start () {
		if(SortingLayerID == -1){
			SortingLayerID = SortingLayer.GetLayerValueFromName("Default");
		}

		Renderer meshr = gameObject.GetComponent<Renderer>();
		if(meshr != null){
			meshr.sortingOrder = SortLayer;
			meshr.sortingLayerID = SortingLayerID;
		}
	}
}
