/*
 * A board background tile at grid position x,y. It tints itself for night or day mode, shows an
 * optional target number, and shows one floor object picked by floor set and level. A click looks
 * up the cell at x,y and hands that cell, or this tile when there is no cell, to the hammer item
 * handlers.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;
using static Simulator;


public class BGPanel_Script : MonoBehaviour, IPointerClickHandler {
    public int x, y;
    public bool isBatched = false;

    public Vector2 m_CurrentPos;

    public Sprite m_NightModeOff;
    public Sprite m_NightModeOn;

    public SpriteRenderer thisSpriteRenderer;

    public List<FloorSet> floorType;

    public GameObject targetNumGo;
    public TextMeshPro targetNum;

    public Transform dynamitePosition;

    public int initFloor = -1;
    private GameObject lastfloor = null;
    public int floor = -1;
    public int targetFlag = -1;

    void OnEnable() {
        if (Data_Manager.Instance.isNightMode)
            thisSpriteRenderer.color = new Color32(115, 128, 143, 255);
        else
            thisSpriteRenderer.color = new Color32(125, 118, 99, 255);
        // Every floor object starts hidden each time the tile is enabled.
        foreach (var floorSet in floorType) {
            foreach (var floorObject in floorSet.set) {
                floorObject.SetActive(false);
            }
        }
    }

    public void SetNightModeColor(bool isNightMode) {
        if (isNightMode)
            thisSpriteRenderer.color = new Color32(115, 128, 143, 255);
        else
            thisSpriteRenderer.color = new Color32(125, 118, 99, 255);
    }

    public void SetTargetNum(int targetFlag) {
        targetNumGo.SetActive(true);
        targetNum.text = targetFlag.ToString();
        this.targetFlag = targetFlag;
    }

    public void RemoveTarget() {
        targetNumGo.SetActive(false);
        targetFlag = -1;
    }

    /// <summary>
    /// Stores a one-based floor set number as a zero-based index into floorType, e.g. 2 becomes 1;
    /// SetFloor reads it, so call this first.
    /// </summary>
    public void SetFloorType(int floorType) {
        initFloor = floorType-1;
    }

    /// <summary>
    /// A positive level hides the previous floor object and shows set[level-1] of the chosen set,
    /// e.g. level 1 shows the first object; zero or less hides every floor object and resets
    /// initFloor to 0.
    /// </summary>
    public void SetFloor(int level) {
        floor = level;
        if (lastfloor)
            lastfloor.SetActive(false);

        if(floor > 0) {
            floorType[initFloor].set[floor-1].SetActive(true);
            lastfloor = floorType[initFloor].set[floor-1];
        }
        else {
            lastfloor = null;
            initFloor = 0;
            foreach (var floorSet in floorType) {
                foreach (var floorObject in floorSet.set) {
                    floorObject.SetActive(false);
                }
            }
        }
    }


    void Awake() {

    }

    public void OnPointerClick(PointerEventData eventData) {
        SimCell cell = Data_Manager.Instance.m_Game_Manager.GetCell(x, y);

        if (cell != null) {
            
            Data_Manager.Instance.m_Button_Manager.do_item_hammer(cell);

        }
        else {
            Data_Manager.Instance.m_Button_Manager.do_item_hammerBlock(this);
        }
    }
}

[Serializable]
public class FloorSet {
    public GameObject[] set;
}
