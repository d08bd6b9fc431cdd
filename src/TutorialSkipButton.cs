/*
 * Wires this object's UI Button to close the running tutorial at once, if one is open.
 */
using UnityEngine;

public class TutorialSkipButton : MonoBehaviour {
    void Awake()
    {
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { OnSkip(); });
    }

    public void OnSkip() {
        if (UITutorial.currentTutorial)
        {
            UITutorial.currentTutorial.CloseForce();
        }
    }
}
