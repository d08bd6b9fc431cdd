/*
 * Fades the splash sprite in and then moves to the next scene. In the Windows editor it loads
 * New_UI straight after the fade. Elsewhere it requests a banner at Start, shows a large activity
 * indicator after the fade, and loads New_UI at once when RemoveAds is set. Otherwise it waits for
 * StartSceneLoading to load New_UI, falling back to GameScene after about eight seconds.
 */
using UnityEngine;
using System.Collections;

public class SplashImageScript : MonoBehaviour {

	public SpriteRenderer thisRenderer;			//Reference for Spriterenderer

	private bool SceneLoadState = false;

	// Use this for initialization
	void Start () {
		if(Application.platform != RuntimePlatform.WindowsEditor){
			Ads_Manager.Instance().RequestBanner();
		}
		StartCoroutine("StartFadeIn");
	}

	private IEnumerator StartFadeIn(){
		float alpha = 0.0f;
		while(true){
			// Alpha rises by 0.03 each frame, so it reaches 1.0 on about the 34th frame (0.03 × 34
			// = 1.02).
			alpha += 0.03f;
			Color cColor = thisRenderer.color;
			thisRenderer.color = new Color(cColor.r, cColor.g, cColor.b, alpha);
			if(alpha >= 1.0f){
				if(Application.platform == RuntimePlatform.WindowsEditor) {
					StopAllCoroutines();
					Application.LoadLevel ("New_UI");
				}else{
					NextStep();
					yield break;
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	private void NextStep(){
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator ();
		if(PlayerPrefs.GetInt("RemoveAds", 0) == 0){
			StartCoroutine ("CheckTimeOut");
		}else{
			Application.LoadLevel ("New_UI");
		}
	}
	
	private IEnumerator CheckTimeOut(){
		int count = 0;
		while(true){
			yield return new WaitForSeconds(1.0f);
			count++;
			// count reaches 8 after eight one-second waits, so the GameScene fallback fires about
			// eight seconds in unless StartSceneLoading has set SceneLoadState first.
			if(count > 7 && !SceneLoadState){
				StopAllCoroutines();
				Application.LoadLevel ("GameScene");
			}
		}
	}

	public void StartSceneLoading(){
		SceneLoadState = true;
		StartCoroutine ("SceneLoading");
	}
	
	private IEnumerator SceneLoading() {
		Application.LoadLevel ("New_UI");
		yield return null;
	} 

	private void LoadLevel(){
	}
}
