using UnityEngine;

public class PositionToObject : MonoBehaviour {
	public Transform OBJ;
	public string TAG;
	public Vector2 offset;

	void Awake() {
	}

	/// <summary>
	/// OnEnable handles the TAG lookup and Start handles OBJ; each method does nothing when the
	/// other applies.
	/// </summary>
	void OnEnable() {
		Position ();
	}

	void Start() {
		PositionObj ();
	}
	
	[ContextMenu("PositionTAG")]
	public void Position(){
		if(!OBJ){
			GameObject o = GameObject.FindWithTag(TAG);
			if(o){
				transform.position = o.transform.position + (Vector3)offset;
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
