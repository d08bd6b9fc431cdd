/*
 * Serializable snapshot of one game scene: score, time, progress flags, per-stage scores and
 * stars, plus a PANEL_DATA entry for each board panel holding its grid cell, block and cell
 * attributes and transform. AnimationSet pairs a name with a set of clips.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GAMESCENE_DATA
{
    public int m_Score;
    public float m_Time;
    public int m_HighestCellNum;
    public int m_GetCoin;
    public bool m_ExistHighNum256;
    public bool m_ExistHighNum1024;
    public int m_ContinueCount;
    public List<int> m_TempAddScore;
    public bool isResultOn;
    public List<int> m_StageScore;
    public List<int> m_StageStar;
    public int m_DragCount;

    public List<PANEL_DATA> m_PanelList = new List<PANEL_DATA>();
}

[System.Serializable]
public class PANEL_DATA
{
    public int m_BlockNum;
    public int m_PosX;
    public int m_PosY;
    public BlockType blockType;
    public CellType1 attrType1;
    public CellType2 attrType2;
    public CellType3 attrType3;
    public int attrValue1;

    /// <summary>
    /// Position and scale are stored as separate float components, not as vectors.
    /// </summary>
    public float m_TransformPosX;
    public float m_TransformPosY;
    public float m_TransformPosZ;
    public float m_TransformScaleX;
    public float m_TransformScaleY;
    public float m_TransformScaleZ;
}

[System.Serializable]
public class AnimationSet
{
    public string name;
    public AnimationClip[] clips;
}
