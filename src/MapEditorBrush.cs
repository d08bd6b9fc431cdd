/*
 * Links a Toggle to a brush number: when the toggle turns on, its brushUID becomes MapEditor's
 * static current brush.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapEditorBrush : MonoBehaviour
{
    public int brushUID;
    private Toggle toggle;

    void Awake()
    {
        toggle = this.GetComponent<Toggle>();
        toggle.onValueChanged.AddListener((isOn) =>
        {
            // Turning the toggle off leaves the current brush unchanged.
            if (isOn)
                MapEditor.curBrushNumber = this.brushUID;
        });
    }
}
