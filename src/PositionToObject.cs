/*
 * Moves this object to a target's position plus a 2D offset. In Start it uses the assigned OBJ
 * transform; on each enable, when OBJ is unassigned, it uses the first object found with TAG.
 */
using UnityEngine;

public class PositionToObject : MonoBehaviour {
	public Transform OBJ;
	public string TAG;
	public Vector2 offset;

	void Awake() {
	}

	void OnEnable() {
		Position ();
	}

	void Start() {
		PositionObj ();
	}
	
	[ContextMenu("PositionTAG")]
	public void Position(){
		if(!OBJ){
			GameObject target = GameObject.FindWithTag(TAG);
			if(target){
				transform.position = target.transform.position + (Vector3)offset;
			}
		}
	}

	[ContextMenu("PositionOBJ")]
	public void PositionObj(){
		if(OBJ){
			transform.position = OBJ.position + (Vector3)offset;
		}
	}
}
