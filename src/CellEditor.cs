using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The map editor's tools. itemSubType gives the number (BLOCK, FLAG), the layer count (LEAVES,
/// BUSH, FLOOR) or the step (TIMEBOMB: 0 adds one, 1 takes one off); REMOVE clears the layer of
/// its ToolItem (1 element, 2 vine, 3 leaves, 4 block, 5 floor, 6 flag).
/// </summary>
public enum ToolItemType { NONE, REMOVE, FRUIT, BOMB, REVERSE, TIMEBOMB, VINE, LEAVES, BRICK, BLOCK, STONE, WOOD, BUSH, FLOOR, FLAG }

/// <summary>
/// One cell of the map editor. A click applies the selected tool, or the brush when no tool is
/// selected, and records the change in historyManager.
/// </summary>
public class CellEditor : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Undo list of the editor: cell, tile and wall changes. pointer counts the changes in
    /// effect; savePointer is the pointer at the last save, -1 once that state is gone.
    /// </summary>
    public class History
    {
        List<System.Action[]> steps = new List<System.Action[]>();
        public int pointer;
        public int savePointer;

        public void Clear()
        {
            steps.Clear();
            pointer = savePointer = 0;
        }

        public void SetSave()
        {
            savePointer = pointer;
        }

        public void Add(System.Action undo, System.Action redo)
        {
            // A new change drops the undone ones.
            steps.RemoveRange(pointer, steps.Count - pointer);
            if (savePointer > pointer)
                savePointer = -1;
            steps.Add(new System.Action[] { undo, redo });
            pointer++;
        }

        public void Undo()
        {
            if (pointer > 0)
            {
                pointer--;
                steps[pointer][0]();
            }
        }

        public void Redo()
        {
            if (pointer < steps.Count)
            {
                steps[pointer][1]();
                pointer++;
            }
        }
    }

    public static History historyManager = new History();

    public CellData cellData = new CellData();
    public TileData tileData = new TileData();
    public Text cellText;
    public Text tileText;

    /// <summary>
    /// Shows the block (its number, or its type) and the attributes, e.g. "8 TimeBomb5 Vine".
    /// </summary>
    public void UpdateCellType()
    {
        List<string> parts = new List<string>();
        if (cellData.blockType == BlockType.Normal)
            parts.Add(cellData.uid.ToString());
        else if (cellData.blockType != BlockType.None)
            parts.Add(cellData.blockType.ToString());
        if (cellData.attrType1 == CellType1.TimeBomb)
            parts.Add("TimeBomb" + cellData.attrValue1);
        else if (cellData.attrType1 != CellType1.None)
            parts.Add(cellData.attrType1.ToString());
        if (cellData.attrType2 != CellType2.None)
            parts.Add(cellData.attrType2.ToString());
        if (cellData.attrType3 != CellType3.None)
            parts.Add(cellData.attrType3.ToString());
        cellText.text = string.Join(" ", parts.ToArray());
    }

    /// <summary>
    /// Shows the floor layers and the flag, e.g. "Floor2 Flag32".
    /// </summary>
    public void UpdateTileView()
    {
        string label = tileData.floor > 0 ? "Floor" + tileData.floor : string.Empty;
        if (tileData.targetBlock > -1)
            label += (label.Length > 0 ? " " : string.Empty) + "Flag" + tileData.targetBlock;
        tileText.text = label;
    }

    public void UpdateCell(CellData data)
    {
        cellData = data;
        UpdateCellType();
    }

    public void UpdateTile(TileData data)
    {
        tileData = data;
        UpdateTileView();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        CellData cellBefore = Copy(cellData);
        TileData tileBefore = Copy(tileData);
        ToolItem tool = ToolItem.lastToolItem;
        if (tool != null)
            Apply(tool.itemType, tool.itemSubType, tool.layer);
        else if (MapEditor.isBrushTarget)
            tileData.targetBlock = MapEditor.curBrushNumber > 0 ? MapEditor.curBrushNumber : -1;
        else
        {
            cellData.uid = MapEditor.curBrushNumber;
            cellData.tileType = MapEditor.curBrushCellType;
            MapEditor.CellDataUpgrade(cellData);
        }

        CellData cellAfter = Copy(cellData);
        TileData tileAfter = Copy(tileData);
        if (JsonUtility.ToJson(cellBefore) + JsonUtility.ToJson(tileBefore) == JsonUtility.ToJson(cellAfter) + JsonUtility.ToJson(tileAfter))
            return;
        historyManager.Add(() => Restore(cellBefore, tileBefore), () => Restore(cellAfter, tileAfter));
        UpdateCellType();
        UpdateTileView();
    }

    void Apply(ToolItemType type, int subType, int layer)
    {
        switch (type)
        {
            case ToolItemType.REMOVE:
                if (layer == 1) { cellData.attrType1 = CellType1.None; cellData.attrValue1 = -1; }
                else if (layer == 2) cellData.attrType2 = CellType2.None;
                else if (layer == 3) cellData.attrType3 = CellType3.None;
                else if (layer == 4) { cellData.blockType = BlockType.None; cellData.uid = 0; }
                else if (layer == 5) tileData.floor = 0;
                else if (layer == 6) tileData.targetBlock = -1;
                break;
            case ToolItemType.FRUIT:
                SetElement(CellType1.Fruit);
                break;
            case ToolItemType.BOMB:
                SetElement(CellType1.Bomb);
                break;
            case ToolItemType.REVERSE:
                SetElement(CellType1.Reverse);
                break;
            case ToolItemType.TIMEBOMB:
                if (cellData.attrType1 != CellType1.TimeBomb)
                    SetElement(CellType1.TimeBomb);
                // The count never goes below 1.
                cellData.attrValue1 = Mathf.Max(1, cellData.attrValue1 + (subType == 0 ? 1 : -1));
                break;
            case ToolItemType.VINE:
                cellData.attrType2 = CellType2.Vine;
                break;
            case ToolItemType.LEAVES:
                cellData.attrType3 = (CellType3)subType;
                break;
            case ToolItemType.BLOCK:
                SetBlock(BlockType.Normal, subType);
                break;
            case ToolItemType.STONE:
                SetBlock(BlockType.Stone, 0);
                break;
            case ToolItemType.WOOD:
                SetBlock(BlockType.Wood, 0);
                break;
            case ToolItemType.BUSH:
                SetBlock(BlockType.Bush1 + (subType - 1), 0);
                break;
            case ToolItemType.FLOOR:
                tileData.floor = subType;
                break;
            case ToolItemType.FLAG:
                tileData.targetBlock = subType;
                break;
        }
    }

    void SetElement(CellType1 type)
    {
        cellData.attrType1 = type;
        cellData.attrValue1 = type == CellType1.TimeBomb ? 0 : -1;
    }

    void SetBlock(BlockType type, int uid)
    {
        cellData.blockType = type;
        cellData.uid = uid;
    }

    void Restore(CellData cell, TileData tile)
    {
        // A cell removed by a new map has nothing to restore.
        if (this == null)
            return;
        UpdateCell(Copy(cell));
        UpdateTile(Copy(tile));
    }

    static T Copy<T>(T data)
    {
        return JsonUtility.FromJson<T>(JsonUtility.ToJson(data));
    }
}
