using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One wall slot between two cells of the map editor. index, x and y place it on the
/// (2n-1) x (2n-1) grid of StageData.bricks. A click with the brick tool selected sets or clears
/// the wall and records the change in CellEditor.historyManager.
/// </summary>
public class BrickEditor : MonoBehaviour, IPointerClickHandler
{
    public int index;
    public int x;
    public int y;
    public bool isSelected;
    public Image image;
    public Color normalColor = new Color(1f, 1f, 1f, 0.2f);
    public Color selectedColor = new Color(0.45f, 0.25f, 0.1f, 1f);

    public void UpdateColor()
    {
        image.color = isSelected ? selectedColor : normalColor;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (ToolItem.lastToolItem == null || ToolItem.lastToolItem.itemType != ToolItemType.BRICK)
            return;
        Toggle();
        CellEditor.historyManager.Add(Toggle, Toggle);
    }

    void Toggle()
    {
        // A wall removed by a new map has nothing to restore.
        if (this == null)
            return;
        isSelected = !isSelected;
        UpdateColor();
    }
}
