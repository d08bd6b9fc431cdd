using System;

/// <summary>
/// A stage's mission; stored as an int in the stage files, Basic being 0.
/// </summary>
public enum MapMissionType { Basic, Classic, Flag, Fruit, Tile, Bush, Score, Double, Triple, Bomb }

/// <summary>
/// Board side minus 3: MAP_3x3 is 0, MAP_8x8 is 5.
/// </summary>
public enum MAPSIZE { MAP_3x3, MAP_4x4, MAP_5x5, MAP_6x6, MAP_7x7, MAP_8x8 }

/// <summary>
/// One stage file (Resources/stage/Normal/&lt;n&gt;.json, or a map editor file). Field names are
/// the file's keys. moveLimitArray and creationLimitTable are ordered hard, normal, easy.
/// </summary>
[Serializable]
public class StageData
{
    public MapMissionType mapType;
    public MAPSIZE mapSize;
    public string mapName;
    public string memo;
    public CellData[] stages = new CellData[0];
    public TileData[] tiles = new TileData[0];
    /// <summary>
    /// Walls on the (2n-1) x (2n-1) grid of cells and the gaps between them; cells sit on even
    /// x and y, so only slots with an odd coordinate hold walls.
    /// </summary>
    public bool[] bricks = new bool[0];
    public ConditionClearData[] conditionClears = new ConditionClearData[0];
    public int[] moveLimitArray = new int[3];
    public int creationLimit = 1;
    public int[] creationLimitTable = new int[3];
    public int clearScore;
    public int clearStar2;
    public int clearStar3;
    public int musicNumber;
    public bool itemLimit_Hammer;
    public bool itemLimit_Shuffle;
    public bool itemLimit_AddMove;
    public bool bonusBox;
    public string tutorialPrefabName;

    [NonSerialized]
    int sizeX, sizeY;

    /// <summary>
    /// The board side from mapSize until a value is set.
    /// </summary>
    public int mapSizeX
    {
        get { return sizeX > 0 ? sizeX : 3 + (int)mapSize; }
        set { sizeX = value; }
    }

    public int mapSizeY
    {
        get { return sizeY > 0 ? sizeY : 3 + (int)mapSize; }
        set { sizeY = value; }
    }
}

/// <summary>
/// One cell of a stage: the block with its number (uid) and the three attribute layers. y = 0 is
/// the bottom row; an attrValue of -1 means unused (attrValue1 is the time bomb's count).
/// </summary>
[Serializable]
public class CellData
{
    public int uid;
    public int x;
    public int y;
    public string data = string.Empty;
    public BlockType blockType;
    public CellType tileType;
    public CellType1 attrType1;
    public CellType2 attrType2;
    public CellType3 attrType3;
    public int attrValue1 = -1;
    public int attrValue2 = -1;
    public int attrValue3 = -1;
}

/// <summary>
/// The ground under a cell: floor layers to break (0 none) and the flag's number (-1 none).
/// </summary>
[Serializable]
public class TileData
{
    public int x;
    public int y;
    public string data = string.Empty;
    public int floor;
    public int targetBlock = -1;
}

/// <summary>
/// A Basic mission goal: make count blocks of number blockID; clearCount is the progress in play.
/// </summary>
[Serializable]
public class ConditionClearData
{
    public int blockID;
    public int count;
    public int clearCount;
}
