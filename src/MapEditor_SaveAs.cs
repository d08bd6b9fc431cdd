/*
 * Hides itself when any of its three buttons is pressed and reports the choice to the editor's
 * saveCallback: 0 for save, 1 for ignore and 2 for cancel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapEditor_SaveAs : MonoBehaviour
{
    public Button cancel, save, ignore;

    public MapEditor mapEditor;
    
    void Awake()
    {
        cancel.onClick.AddListener(() => { this.gameObject.SetActive(false); mapEditor.saveCallback.Invoke(2); });
        ignore.onClick.AddListener(() => { this.gameObject.SetActive(false); mapEditor.saveCallback.Invoke(1); });
        save.onClick.AddListener(() => { this.gameObject.SetActive(false); mapEditor.saveCallback.Invoke(0); });
    }
}
