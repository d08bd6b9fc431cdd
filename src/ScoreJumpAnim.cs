/*
 * Animation-event handlers that stop the score zoom or jump animation on the top info panel for
 * the current game mode; the jump end also hides this object.
 */
using UnityEngine;

public class ScoreJumpAnim : MonoBehaviour {

	public void ZoomAnimEnd(){
		if(MainSceneScript.mode == GameMode.Classic){
			Data_Manager.Instance.m_TopInfo_Classic.m_ScoreAddZoomAnim.StopPlayback();
		}else{
			Data_Manager.Instance.m_TopInfo_Stage.m_ScoreAddZoomAnim.StopPlayback();
		}
	}

	public void AnimEnd(){
		if(MainSceneScript.mode == GameMode.Classic){
			Data_Manager.Instance.m_TopInfo_Classic.m_ScoreAddJumpingAnim.StopPlayback();
		}else{
			Data_Manager.Instance.m_TopInfo_Stage.m_ScoreAddJumpingAnim.StopPlayback();
		}
		gameObject.SetActive(false);
	}

}
