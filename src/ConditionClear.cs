using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One Basic mission goal in the map editor: the number chosen in dropdown and how many to make.
/// </summary>
public class ConditionClear : MonoBehaviour
{
    public Dropdown dropdown;
    public InputField count;

    void Awake()
    {
        // The options are the numbers 2..4096 as text; MapEditor.Load finds a goal by its text.
        if (dropdown.options.Count == 0)
        {
            List<string> numbers = new List<string>();
            for (int i = 1; i < 13; i++)
            {
                numbers.Add(((int)Mathf.Pow(2, i)).ToString());
            }
            dropdown.AddOptions(numbers);
        }
    }

    /// <summary>
    /// An empty count gives 0, a goal the game skips.
    /// </summary>
    public ConditionClearData GetClearData
    {
        get
        {
            ConditionClearData data = new ConditionClearData();
            int.TryParse(dropdown.options[dropdown.value].text, out data.blockID);
            data.count = MapEditor.TryGetInt(count.text);
            return data;
        }
    }
}
