/*
 * Runs the new-map dialog. Awake wires the two buttons and fills the size dropdown, and Open
 * clears the inputs. Create passes the typed name and the chosen size index to the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapEditor_NewMap : MonoBehaviour
{
    public InputField mapName;
    public Dropdown mapSize;
    public Button cancel, create;

    public MapEditor mapEditor;

    void Awake()
    {
        cancel.onClick.AddListener(() => { this.gameObject.SetActive(false); });
        create.onClick.AddListener(() => 
        {
            // An empty name keeps the dialog open and creates nothing.
            if (string.IsNullOrEmpty(mapName.text))
                return;

            // The dialog hides itself before SetNewMap runs.
            this.gameObject.SetActive(false);
            mapEditor.SetNewMap(mapName.text, mapSize.value);
        });

        mapSize.ClearOptions();
        // The option order fixes the index sent to SetNewMap: index 0 is 3x3 and index 5 is 8x8.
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

    public void Open()
    {
        mapName.text = string.Empty;
        mapSize.value = 0;
    }
}
