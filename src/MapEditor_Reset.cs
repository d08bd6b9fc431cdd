/*
 * Shows a reset dialog that disables the editor's reset, save and play buttons while open and
 * enables them again on Close. Its title joins the selected working-folder name with a stage
 * number one above stageloaderIdx. Create starts a new map named with that number and the chosen
 * size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapEditor_Reset : MonoBehaviour
{
    public Text mapName;
    public Dropdown mapSize;
    public Button create;
    public Button cancle;

    public MapEditor mapEditor;

    void Awake()
    {
        cancle.onClick.AddListener(Close);
        create.onClick.AddListener(() => 
        {
            // Close runs first, so the editor's buttons are interactable again before SetNewMap.
            Close();
            // With stageloaderIdx 0, the new map is named "1", which matches the "Stage1" title.
            mapEditor.SetNewMap((mapEditor.stageloaderIdx + 1).ToString(), mapSize.value);
        });

        mapSize.ClearOptions();
        mapSize.AddOptions(new List<Dropdown.OptionData>()
            {
                new Dropdown.OptionData() { text = MAPSIZE.MAP_3x3.ToString() },
                new Dropdown.OptionData() { text = MAPSIZE.MAP_4x4.ToString() },
                new Dropdown.OptionData() { text = MAPSIZE.MAP_5x5.ToString() },
                new Dropdown.OptionData() { text = MAPSIZE.MAP_6x6.ToString() },
                new Dropdown.OptionData() { text = MAPSIZE.MAP_7x7.ToString() },
                new Dropdown.OptionData() { text = MAPSIZE.MAP_8x8.ToString() },
            });
    }

    public void Open(bool canCancle)
    {
        mapEditor.resetBtn.interactable = false;
        mapEditor.saveBtn.interactable = false;
        mapEditor.playBtn.interactable = false;
        
        // When canCancle is false, the cancel button is hidden and the dialog shows only Create.
        cancle.gameObject.SetActive(canCancle);
        mapName.text = mapEditor.workingFolder.options[mapEditor.workingFolder.value].text + "\n" + "Stage" + (mapEditor.stageloaderIdx + 1);
        // Each opening resets the size to index 0, which is 3x3.
        mapSize.value = 0;
        this.gameObject.SetActive(true);
    }

    public void Close()
    {
        mapEditor.resetBtn.interactable = true;
        mapEditor.saveBtn.interactable = true;
        mapEditor.playBtn.interactable = true;
        this.gameObject.SetActive(false);
    }
}
