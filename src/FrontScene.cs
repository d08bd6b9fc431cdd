/*
 * Startup scene. It initializes the UI loader, records screen height and DPI for MainSceneScript
 * and sets a full-screen resolution. It then shows the logo for two seconds if one is assigned,
 * sets stage-select mode and loads New_UI when the loader reports 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Runtime.InteropServices;

public class FrontScene : MonoBehaviour {
    public GameObject logo;
    public GameObject logo_cn;

    [DllImport("__Internal", EntryPoint = "isChina")]
    private static extern bool isChina();

    private void Awake() {
        UILoader.instance.Init();
    }  

    IEnumerator Start()
    {
        yield return 0;
        MainSceneScript.originScreenHeight = Screen.height;
        MainSceneScript.dpi = MainSceneScript.GetDPI();

        // Keeps the aspect ratio while capping the height at 1280, on Android only, e.g. 1080x2400
        // becomes 576x1280.
        float height = Screen.height;
        float aspect = (float)Screen.width / (float)Screen.height;
        float maxHeight = 1280;
        if(Application.platform == RuntimePlatform.Android) {
            height = Screen.height > maxHeight ? maxHeight : Screen.height;
        }
        Screen.SetResolution((int)(height * aspect) , (int)height , true);

        LeanTween.delayedCall(1f, () =>
       {
           Debug.Log("@ScreenSize " + Screen.width + " x " + Screen.height);
       });

        yield return 0;
        yield return 0; //41기준 이미지 너무 빨리 뜸
        if (logo) {
            logo.SetActive(true);
            yield return new WaitForSeconds(2f);
        }

        MainSceneScript.mode = GameMode.StageSelect;
        // Only a result of 0 loads New_UI; any other result leaves this scene loaded.
        UILoader.Open((int r) => {
            if (r == 0) {
               SceneManager.LoadScene("New_UI");
            }
        }, true);
    }

    // Update is called once per frame
    void Update () {
	
	}
}
