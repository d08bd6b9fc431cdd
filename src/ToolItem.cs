/*
 * Holds one palette entry's tool data and shows its selection state by colour. The static
 * lastToolItem tracks the single selected item across all instances. A click selects this item and
 * resets the previous one to Normal, and hover colours apply only to unselected items.
 * ToolItemObject and ToolSet describe tool data that can be stored as an asset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[System.Serializable]
public class ToolItemObject
{
    public int layer;
    public string itemName;
    public ToolItemType itemType;
    public int subType;
    public Sprite itemIcon;
}

[CreateAssetMenu]
public class ToolSet : ScriptableObject
{
    [SerializeField]
    public ToolItemObject[] dataSet;
}

public class ToolItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Image background;
    public Image iconImage;
    public Text itemName;
    public Color Normal,Hover,Selected,Disable;

    public int layer;
    public ToolItemType itemType;
    public int itemSubType;

    public static ToolItem lastToolItem = null;

    void Awake()
    {
    }

    void Start()
    {
        // NONE items are greyed out, and their background stops receiving pointer raycasts.
        if (itemType == ToolItemType.NONE)
        {
            background.raycastTarget = false;
            background.color = Disable;
        }
    }

    public void SetNormal()
    {
        background.color = Normal;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (lastToolItem != null)
        {
            // Clicking the item that is already selected skips the reset, so it stays Selected.
            if (lastToolItem != this)
                lastToolItem.SetNormal();
        }

        lastToolItem = this;
        background.color = Selected;
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        // The selected item ignores hover, so it keeps its Selected colour.
        if (lastToolItem != this)
            background.color = Hover;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (lastToolItem != this)
            background.color = Normal;
    }
}
