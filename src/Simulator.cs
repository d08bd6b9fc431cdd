/*
 * Simulates a sliding-block merge puzzle on a grid. Equal numbered blocks merge when dragged
 * together, and stage mechanics (flags, floor tiles, bushes, leaves, vines, fruit, time bombs,
 * walls between cells) are resolved after each move. Setup variants build a StageData and hand it
 * to Setting, which fills the grid, tile and traversal arrays. For automated play, saveall
 * serializes the whole object into currentSave; GetDirectionFromStageAI deserializes a fresh copy
 * per direction, plays the move on it and picks a direction, and Start applies that direction
 * here. When isReal is set, outcomes are queued on ActionSet for presentation; simulated copies
 * log through printGrid instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Must stay serializable because BinaryFormatter copies the whole instance. BinaryFormatter runs
/// no constructors or field initializers, so every [NonSerialized] field comes back at its default
/// in a copy: isReal false, and creationTableRandomizer, currentSave and resultLogger null.
/// </summary>
[Serializable]
public class Simulator
{
    /// <summary>
    /// Marks the live board. It gates every ActionSet event and sound, selects the stageLevel entry
    /// in Setting, and enables MissionCheck on spawned blocks. Deserialized copies always read
    /// false here, so AI trials never emit presentation events.
    /// </summary>
    [NonSerialized]
    public bool isReal = false;

    /// <summary>
    /// Progress counters for each mission type. Most are raised in mergeProcess, CheckFlag,
    /// CheckFloor, CheckBush and ItemBomb, and are subtracted from the totals below to report what
    /// is left.
    /// </summary>
    public int fruitClearCount = 0;
    public int tileClearCount = 0;
    public int flagClearCount = 0;
    public int bushClearCount = 0;

    /// <summary>
    /// Totals counted once in Setting. Each is counted only when the map's mission type matches, so
    /// for example fruitCount stays 0 on a Bush map.
    /// </summary>
    public int fruitCount = 0;
    public int tileCount = 0;
    public int flagCount = 0;
    public int bushCount = 0;

    /// <summary>
    /// Number of consecutive effective moves that merged something. A move that only slides resets
    /// it to 0, and a drag that changes nothing leaves it as it is.
    /// </summary>
    public int comboCount = 0;
    /// <summary>
    /// Largest value among surviving Normal blocks, or 0 if there are none. GetHighNumber rebuilds
    /// the spawn randomizer whenever this value changes.
    /// </summary>
    public int highNumber = 0;

    /// <summary>
    /// Taken from moveLimitArray in Setting. MovePanelTest ends the game when moveLimit - moveCount
    /// drops below 1, except on Classic maps.
    /// </summary>
    public int moveLimit = 0;
    /// <summary>
    /// Counts only moves that moved or merged at least one block.
    /// </summary>
    public int moveCount = 0;
    /// <summary>
    /// How many new blocks addRandomTile places after each effective move.
    /// </summary>
    public int creationLimit = 0;

    /// <summary>
    /// Score thresholds for one, two and three stars in calcResultScore. Score missions also use
    /// targetScore1 as their clear target.
    /// </summary>
    public int targetScore1 = 0;
    public int targetScore2 = 0;
    public int targetScore3 = 0;

    /// <summary>
    /// Indexed by log2(value) - 1, so index 0 is block 2 and index 11 is block 4096. For example,
    /// block 64 gives log2 64 = 6, which is index 5.
    /// </summary>
    public int[] targetNumber = new int[12];
    /// <summary>
    /// Same indexing as targetNumber. A Basic mission is cleared once every positive target equals
    /// its entry here.
    /// </summary>
    public int[] targetNumberClear = new int[12];

    public MapMissionType mapMissionType = MapMissionType.Basic;
    /// <summary>
    /// Weighted picker for spawned block values, rebuilt by GetHighNumber. It stays null on Classic
    /// maps, and in a deserialized copy it stays null until that copy's highest block changes.
    /// While it is null, addRandomTile falls back to 2 or 4.
    /// </summary>
    [NonSerialized]
    Weighted_Randomizer.IWeightedRandomizer<int> creationTableRandomizer;
    /// <summary>
    /// Loaded from the CreationLevelTable resource by every Setup variant and searched by
    /// UpdateCreationTable.
    /// </summary>
    public CreationLevelTable creationTable = null;
    public int creationTableID = 0;

    /// <summary>
    /// Running total. AddScore also adds the same amount to turnScore.
    /// </summary>
    public int score = 0;

    /// <summary>
    /// Row-major board indexed through GetArray. A null entry is an empty cell, and every occupied
    /// entry's position matches its slot.
    /// </summary>
    public SimCell[] grid;
    /// <summary>
    /// Floor, flag data for each cell, laid out like grid. An entry becomes null once its flag or
    /// floor is cleared.
    /// </summary>
    public TileData[] tile;

    /// <summary>
    /// Snapshot written by saveall. GetDirectionFromStageAI, SampleReady and loadall rewind and
    /// read it, so saveall must run before any of them.
    /// </summary>
    [NonSerialized]
    public MemoryStream currentSave;

    /// <summary>
    /// When true, AI trial scores, the chosen direction and printGrid text also go to AILogger.
    /// </summary>
    bool isLog = false;

    /// <summary>
    /// Mutable reference type. Positions, the scratch tempCell and the vectorMap entries are shared
    /// objects that are changed in place, so copy an instance before altering it when it may be
    /// referenced elsewhere.
    /// </summary>
    [Serializable]
    public class IntVector
    {
        public int x;
        public int y;

        public IntVector(int _x, int _y)
        {
            x = _x;
            y = _y;
        }

        public IntVector(IntVector vector)
        {
            x = vector.x;
            y = vector.y;
        }

        /// <summary>
        /// Returns a new vector and leaves both inputs unchanged.
        /// </summary>
        public IntVector Add(IntVector addvalue)
        {
            return new IntVector(x + addvalue.x, y + addvalue.y); ;
        }
    }

    /// <summary>
    /// Result of FindFarthestPosition. farthest is the last cell the block can slide into; next is
    /// the cell just past it, which is either the blocker to test for a merge or, when a wall stops
    /// the slide, (-1,-1).
    /// </summary>
    [Serializable]
    public class FarthestData
    {
        public IntVector farthest;
        public IntVector next;

        /// <summary>
        /// Both vectors are copied, so later changes to the caller's working vectors do not reach
        /// this result.
        /// </summary>
        public FarthestData(IntVector _farthest, IntVector _next)
        {
            farthest = new IntVector(_farthest.x, _farthest.y);
            next = new IntVector(_next.x, _next.y);
        }
    }

    /// <summary>
    /// One occupant of the board. For Normal blocks uid holds the power-of-two value; the BlockType
    /// constructor sets it to -1.
    /// </summary>
    [Serializable]
    public class SimCell
    {
        public int uid;
        public BlockType blockType;
        public CellType1 attrType1;
        public CellType2 attrType2;
        public CellType3 attrType3;

        public int attrValue1;
        public int attrValue2;
        public int attrValue3;


        [NonSerialized]
        public bool isTarget = false;
        /// <summary>
        /// Set on a block created by a merge in the current move. It stops that block from merging
        /// a second time in the same move, makes postProcess hit floor and neighbours, and is
        /// cleared by MoveReset.
        /// </summary>
        public bool isMergedFrom = false;
        [NonSerialized]
        public SimCell[] mergedFrom = null;
        /// <summary>
        /// The stored IntVector is the caller's instance, not a copy; moveTile and ItemShuffle
        /// rewrite it in place.
        /// </summary>
        public IntVector position;
        /// <summary>
        /// Starts at (-1,-1). MoveReset copies position into it at the start of each action, and
        /// ItemShuffle resets it to (-1,-1).
        /// </summary>
        public IntVector previousPosition = new IntVector(-1, -1);
        /// <summary>
        /// Marks a block removed this turn. It still occupies its slot until the next MoveReset
        /// nulls it, but cellsAvailable and randomAvailableCell already treat the slot as free.
        /// </summary>
        public bool willbedestroy = false;

        /// <summary>
        /// Set when addRandomTile drops a new block onto a slot still held by a doomed block; it
        /// keeps the replaced block. MoveReset clears it.
        /// </summary>
        public SimCell removeTile = null;
        public SimCell addTile = null;

        /// <summary>
        /// Creates a Normal block with value v.
        /// </summary>
        public SimCell(int v, IntVector intVector)
        {
            uid = v;
            blockType = BlockType.Normal;
            position = intVector;
        }

        /// <summary>
        /// Creates a non-numbered occupant with uid -1. ItemShuffle also uses it with
        /// BlockType.None as a placeholder for an empty slot.
        /// </summary>
        public SimCell(BlockType type, IntVector intVector)
        {
            uid = -1;
            blockType = type;
            position = intVector;
        }

        /// <summary>
        /// True for any attrType3 whose integer value lies from Leave1 to Leave4 inclusive.
        /// </summary>
        public bool isLeaf
        {
            get { return (int)attrType3 >= (int)(CellType3.Leave1) && (int)attrType3 <= (int)CellType3.Leave4; }
        }

        public bool isVine
        {
            get { return attrType2 == CellType2.Vine; }
        }

        /// <summary>
        /// True for any blockType whose integer value lies from Bush1 to Bush4 inclusive.
        /// </summary>
        public bool isBush
        {
            get { return (int)blockType >= (int)BlockType.Bush1 && (int)blockType <= (int)BlockType.Bush4; }
        }
    }

    /// <summary>
    /// Twelve colours indexed by log2(uid) - 1 in printGrid, so 2 maps to the first colour and 4096
    /// to the last.
    /// </summary>
    private string[] colormap = { "orange", "brown", "darkblue", "fuchsia", "green", "grey", "lightblue", "lime", "maroon", "olive", "purple", "red" };
    /// <summary>
    /// Reused buffer for randomAvailableCell. Its capacity of 64 fits the 8x8 maximum board size.
    /// </summary>
    private List<IntVector> emptyList = new List<IntVector>(64);
    /// <summary>
    /// Scratch vector overwritten by postProcess, tileMatchesAvailable and tileMoveAvailable. Its
    /// contents do not survive between calls.
    /// </summary>
    private IntVector tempCell = new IntVector(0, 0);
    /// <summary>
    /// Indexed by the integer value of DRAG_DIRECTION. Index 0 is the zero vector, and indices 1 to
    /// 4 are the steps (-1,0), (1,0), (0,1) and (0,-1), which the loops reach by casting 1 to 4.
    /// These entries are shared, so callers must never write to them.
    /// </summary>
    private IntVector[] vectorMap = { new IntVector(0, 0), new IntVector(-1, 0), new IntVector(1, 0), new IntVector(0, 1), new IntVector(0, -1) };

    /// <summary>
    /// Does nothing; a board only exists after one of the Setup variants or Setting runs.
    /// </summary>
    public Simulator()
    {
    }

    /// <summary>
    /// 最初の状態を保存しておく。
    /// </summary>
    public void saveall()
    {
        // Closes the previous snapshot before replacing it, so only one snapshot stream is held at
        // a time.
        if (currentSave != null)
            currentSave.Close();

        // Serializes the whole object graph, including grid, tile, bricks and every counter, at
        // this moment.
        BinaryFormatter bf = new BinaryFormatter();
        currentSave = new MemoryStream();
        bf.Serialize(currentSave, this);
    }

    // 盤面評価用のシミュレーター 実際の盤面には関係しない
    public void SampleReady()
    {
        // Plays LEFT on a throwaway copy of the snapshot. The copy is discarded, so the live board
        // and the snapshot stay unchanged.
        BinaryFormatter bf = new BinaryFormatter();
        // Rewinds so the read starts at the beginning of the single serialized object.
        currentSave.Seek(0, SeekOrigin.Begin);
        var simulator = (Simulator)bf.Deserialize(currentSave);

        // Refreshes the copy's highNumber and spawn table before the move, as
        // GetDirectionFromStageAI does.
        simulator.GetHighNumber();
        simulator.MovePanelTest(DRAG_DIRECTION.LEFT);        
    }

    public DRAG_DIRECTION GetDirectionFromStageAI()
    {
        // For each of the four directions, restores an independent copy from the snapshot, plays
        // the move on it and compares the result against the live score. The live board itself is
        // never moved here.
        BinaryFormatter bf = new BinaryFormatter();

        // NONE means no trial has beaten the current score yet.
        DRAG_DIRECTION bestDirection = DRAG_DIRECTION.NONE;
        // The baseline is the live score, so a direction is preferred only if it strictly gains
        // points. For example, with score 100, a trial reaching 108 becomes best at 108; a later
        // trial also reaching 108 only joins the candidates.
        var bestScore = score;
        List<DRAG_DIRECTION> directionCands = new List<DRAG_DIRECTION>();

        // Casting 1 to 4 covers each direction once, and each of those values indexes a unit step
        // in vectorMap.
        for (var i = 1; i < 5; ++i)
        {
            //最初の状態に戻して、盤面情報を最初から読み直す。
            currentSave.Seek(0, SeekOrigin.Begin);
            // Every iteration reads a fresh copy, so each trial starts from the same state and
            // earlier trials leave no trace.
            var simulator = (Simulator)bf.Deserialize(currentSave);

            // The copy's randomizer is null after deserializing; this only rebuilds it if the
            // copy's highest block differs from the stored highNumber.
            simulator.GetHighNumber();
            simulator.printGrid();
            simulator.MovePanelTest((DRAG_DIRECTION)i);

            if (isLog)
            {
                AILogger.Instance.AddLogFormat("{0} => {1}\n", (DRAG_DIRECTION)i, simulator.score);
            }

            //動かせるなら候補に入れておく。
            if (simulator.moveCountDown && !simulator.over)
            {
                //移動不可能な値でなく、ウィニングラインがあがった場合のみ候補に入れる
                if (bestScore < simulator.score || simulator.missionClear)
                {
                    // A trial that clears the mission wins even without a score gain, and its
                    // score becomes the new bar for the remaining directions.
                    bestDirection = (DRAG_DIRECTION)i;
                    bestScore = simulator.score;
                }
                else
                {
                    // Valid moves that did not beat the bar are kept as fallbacks. Moves that
                    // changed nothing or ended the game never reach this point.
                    directionCands.Add((DRAG_DIRECTION)i);
                }
            }
        }

        // No trial improved the score or cleared the mission.
        if (bestDirection == DRAG_DIRECTION.NONE)
        {
            if (directionCands.Count > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so every candidate
                // index can be chosen.
                var idx = UnityEngine.Random.Range(0, directionCands.Count);
                bestDirection = directionCands[idx];
            }
            else
            {
                // With no valid trial at all, one of the four directions is picked at random even
                // though none of them moved anything in the trials.
                directionCands.Add(DRAG_DIRECTION.DOWN);
                directionCands.Add(DRAG_DIRECTION.UP);
                directionCands.Add(DRAG_DIRECTION.LEFT);
                directionCands.Add(DRAG_DIRECTION.RIGHT);

                var idx = UnityEngine.Random.Range(0, 4);
                bestDirection = directionCands[idx];
            }
        }

        if (isLog)
        {
            AILogger.Instance.AddLogFormat("bestDirection => {0}\n", bestDirection);
        }

        return bestDirection;
    }

    /// <summary>
    /// 暫定実装、試行数を増やしたい場合はここ
    /// </summary>
    public void loadall()
    {
        // Plays DOWN on a copy of the snapshot and logs the boards before and after; the live
        // board is untouched.
        BinaryFormatter bf = new BinaryFormatter();
        currentSave.Seek(0, SeekOrigin.Begin);
        var simulator = (Simulator)bf.Deserialize(currentSave);

        Debug.Log("Load - test");

        simulator.GetHighNumber();
        simulator.printGrid();

        // The copy has isReal false, so this move also ends by printing the resulting grid.
        simulator.MovePanelTest(DRAG_DIRECTION.DOWN);
    }

    /// <summary>
    /// ステージの初期配置を作る
    /// </summary>
    public void Setup(int stage)
    {
        TextAsset tx;

        // Chooses between the two stage folders; the stage number is the asset name inside the
        // folder.
        if (MainSceneScript.isTypeNormal)
        {
            tx = Resources.Load<TextAsset>("stage/Normal/" + stage);
        }
        else
        {
            tx = Resources.Load<TextAsset>("stage/Normal_B/" + stage);
        }

        // A map played from the map editor is read from its file.
        var stageData = JsonUtility.FromJson<StageData>(MainSceneScript.stageFilename != null ? System.IO.File.ReadAllText(MainSceneScript.stageFilename) : tx.text);
        // The same variable is reused for the spawn-table asset once the stage JSON has been
        // parsed.
        tx = Resources.Load<TextAsset>("CreationLevelTable");
        creationTable = JsonUtility.FromJson<CreationLevelTable>(tx.text);

        Setting(stageData, creationTable);
    }

    /// <summary>
    /// 途中からやることを考えるかも
    /// </summary>
    public void Setup(string mapPath)
    {
        // Remembered only as the header line printGrid writes.
        lastMapFile = mapPath;

        // Reads the JSON straight from disk instead of from Resources.
        var stageData = JsonUtility.FromJson<StageData>(System.IO.File.ReadAllText(mapPath));

        TextAsset tx;
        tx = Resources.Load<TextAsset>("CreationLevelTable");
        creationTable = JsonUtility.FromJson<CreationLevelTable>(tx.text);

        Setting(stageData, creationTable);
    }

    /// <summary>
    /// クラシックやっているときにflashしたときの部分から初期番を作りたいので作ってみた
    /// </summary>
    public void SetupClassic()
    {
        // Builds a 4x4 board with a Normal 2 in every cell, x from the outer loop and y from the
        // inner one.
        List<CellData> emptyStage = new List<CellData>();
        for (var i = 0; i < 4; ++i)
        {
            for (var j = 0; j < 4; ++j)
            {
                // attrValue fields of -1 mean no attribute value; a time bomb would use attrValue1
                // as its counter.
                emptyStage.Add(new CellData() {uid=2, blockType=BlockType.Normal, attrType1=CellType1.None, attrType2=CellType2.None, attrType3=CellType3.None, attrValue1 = -1, attrValue2 = -1, attrValue3 = -1, x=i, y=j});
            }
        }
        // Empty tiles and bricks mean there are no flags, floors or walls; CheckBricks returns
        // false for every index of an empty array.
        var stageData = new StageData() { mapType = MapMissionType.Classic, mapSize = MAPSIZE.MAP_4x4, stages = emptyStage.ToArray(), tiles = new TileData[0], bricks = new bool[0] };
        // All-zero move limits are harmless here, because Classic maps skip every move-limit check
        // in MovePanelTest.
        stageData.moveLimitArray = new int[3];
        // Setting reads index 0 on non-real boards. The randomizer is never built for Classic, so
        // this table id only has to be a valid index.
        stageData.creationLimitTable = new int[] { 1, 1, 1 };
        stageData.creationLimit = 1;

        TextAsset tx;
        tx = Resources.Load<TextAsset>("CreationLevelTable");
        creationTable = JsonUtility.FromJson<CreationLevelTable>(tx.text);

        Setting(stageData, creationTable);
    }

    /// <summary>
    /// クラシックやっているときにflashしたときの値で初期盤面を作成する。
    /// </summary>
    /// <param name="gameSceneData"></param>
    public void SetupClassic(GAMESCENE_DATA gameSceneData)
    {
        List<CellData> emptyStage = new List<CellData>();
        foreach (var v in gameSceneData.m_PanelList)
        {
            //uid, blockType, attrType1, attrType2, attrType3, attrValue1, attrValue2, attrValue3, x, y
            emptyStage.Add(new CellData() { uid = v.m_BlockNum, blockType = v.blockType, attrType1 = v.attrType1, attrType2 = v.attrType2, attrType3 = v.attrType3, attrValue1 = v.attrValue1, attrValue2 = -1, attrValue3 = -1, x = v.m_PosX, y = v.m_PosY });
        }
        // Same layout as the parameterless SetupClassic, but the cells come from the saved panel
        // list.
        var stageData = new StageData() { mapType = MapMissionType.Classic, mapSize = MAPSIZE.MAP_4x4, stages = emptyStage.ToArray(), tiles = new TileData[0], bricks = new bool[0] };
        // Set before Setting, which never writes score, so the saved score carries over.
        score = gameSceneData.m_Score;
        // As in the parameterless version, the move limit and spawn table are placeholders because
        // Classic skips both.
        stageData.moveLimitArray = new int[3];
        stageData.creationLimitTable = new int[] { 1, 1, 1 };
        stageData.creationLimit = 1;

        TextAsset tx;
        tx = Resources.Load<TextAsset>("CreationLevelTable");
        creationTable = JsonUtility.FromJson<CreationLevelTable>(tx.text);

        Setting(stageData, creationTable);
    }

    /// <summary>
    /// Setup の下請け
    /// </summary>
    public void Setting(StageData stageData, CreationLevelTable creationTable)
    {
        // Copies stage rules into fields. isReal must already be set, because it decides which
        // difficulty entry is read.
        mapMissionType = stageData.mapType;

        // Live boards use the player's stageLevel as the index; simulated boards always use entry
        // 0.
        moveLimit = stageData.moveLimitArray[isReal ? Data_Manager.Instance.stageLevel : 0];
        creationLimit = stageData.creationLimit;

        targetScore1 = stageData.clearScore;
        targetScore2 = stageData.clearStar2;
        targetScore3 = stageData.clearStar3;
        // Chooses which CreationLevelGroup id UpdateCreationTable searches, with the same index
        // rule as moveLimit.
        creationTableID = stageData.creationLimitTable[isReal ? Data_Manager.Instance.stageLevel : 0];

        // Basic maps take their targets directly from conditionClears; Flag maps derive them by
        // counting the flags on tiles.
        if (mapMissionType == MapMissionType.Basic)
        {
            foreach (var defClear in stageData.conditionClears)
            {
                if (defClear.count > 0)
                {
                    // For example, blockID 128 gives log2 128 = 7, which is index 6. Entries with
                    // count 0 or less are skipped, so those values need no clears.
                    int idx = (int)Mathf.Log((float)defClear.blockID, 2f) - 1;
                    targetNumber[idx] = defClear.count;
                }
            }
        }
        else if (mapMissionType == MapMissionType.Flag)
        {
            // Each flag adds one required clear for its target value. A targetBlock of -1 means
            // the tile has no flag.
            foreach (TileData tileData in stageData.tiles)
            {
                if (tileData.targetBlock > -1)
                {
                    // Same log2 indexing as targetNumber, so a flag for 16 increments index 3.
                    int idx = (int)Mathf.Log((float)tileData.targetBlock, 2f) - 1;
                    targetNumber[idx]++;
                }
            }
        }

        //add grid setting

        // Pull in the grid sizes.
        mapSizeX = stageData.mapSizeX;
        // The explicit sizes are read first; any of the square MAPSIZE values below then overrides
        // both, while other values keep them.
        mapSizeY = stageData.mapSizeY;

        // For example, MAP_5x5 forces a 5 by 5 grid whatever mapSizeX and mapSizeY held.
        switch (stageData.mapSize)
        {
            case MAPSIZE.MAP_3x3:
                mapSizeX = mapSizeY = 3;
                break;
            case MAPSIZE.MAP_4x4:
                mapSizeX = mapSizeY = 4;
                break;
            case MAPSIZE.MAP_5x5:
                mapSizeX = mapSizeY = 5;
                break;
            case MAPSIZE.MAP_6x6:
                mapSizeX = mapSizeY = 6;
                break;
            case MAPSIZE.MAP_7x7:
                mapSizeX = mapSizeY = 7;
                break;
            case MAPSIZE.MAP_8x8:
                mapSizeX = mapSizeY = 8;
                break;
            default:
                break;
        }

        // Surface Setting
        grid = new SimCell[mapSizeX * mapSizeY];
        // Both arrays share the grid size, so GetArray indexes either one.
        tile = new TileData[mapSizeX * mapSizeY];
        for (int x = 0; x < mapSizeX; x++)
        {
            for (int y = 0; y < mapSizeY; y++)
            {
                grid[GetArray(x, y)] = null;
                tile[GetArray(x, y)] = null;
            }
        }

        // Setup the inital titles.
        foreach (CellData cellData in stageData.stages)
        {
            // Cells with BlockType.None are skipped and stay empty.
            if (cellData.blockType != BlockType.None)
            {
                grid[GetArray(cellData.x, cellData.y)] = new SimCell(cellData.uid, new IntVector(cellData.x, cellData.y));
                grid[GetArray(cellData.x, cellData.y)].blockType = cellData.blockType;
                grid[GetArray(cellData.x, cellData.y)].attrType1 = cellData.attrType1;
                grid[GetArray(cellData.x, cellData.y)].attrType2 = cellData.attrType2;
                grid[GetArray(cellData.x, cellData.y)].attrType3 = cellData.attrType3;
                grid[GetArray(cellData.x, cellData.y)].attrValue1 = cellData.attrValue1;
                grid[GetArray(cellData.x, cellData.y)].attrValue2 = cellData.attrValue2;
                grid[GetArray(cellData.x, cellData.y)].attrValue3 = cellData.attrValue3;

                // Bushes are counted as a goal only on Bush maps.
                if (grid[GetArray(cellData.x, cellData.y)].isBush && mapMissionType == MapMissionType.Bush)
                {
                    bushCount++;
                }

                // Fruit is counted as a goal only on Fruit maps.
                if (grid[GetArray(cellData.x, cellData.y)].attrType1 == CellType1.Fruit && mapMissionType == MapMissionType.Fruit)
                {
                    fruitCount++;
                }
            }
        }

        // Each tile is copied into a new TileData, so the floor decrements and removals made later
        // do not reach the StageData objects.
        foreach (TileData tileData in stageData.tiles)
        {
            tile[GetArray(tileData.x, tileData.y)] = new TileData();
            tile[GetArray(tileData.x, tileData.y)].data = tileData.data;
            tile[GetArray(tileData.x, tileData.y)].floor = tileData.floor;
            tile[GetArray(tileData.x, tileData.y)].targetBlock = tileData.targetBlock;
            tile[GetArray(tileData.x, tileData.y)].x = tileData.x;
            tile[GetArray(tileData.x, tileData.y)].y = tileData.y;

            // Only tiles with floor above 0 count as goals, and only on Tile maps.
            if (tileData.floor > 0 && mapMissionType == MapMissionType.Tile)
            {
                tileCount++;
            }

            // Flags count toward flagCount only on Flag maps. CLEAR_FLAG uses that count to report
            // how many are left.
            if (tileData.targetBlock > -1 && mapMissionType == MapMissionType.Flag)
            {
                flagCount++;
            }


        }


        // The StageData array is used directly, not copied; see CheckBricks for its layout.
        bricks = stageData.bricks;

        // 盤面の最高数を獲得 → ブロック登場率テーブルへ渡し、現盤面に適した比率のランダマイザを作る。
        GetHighNumber();
        // Draws one value and discards it. For Classic, or a board with no Normal blocks,
        // GetHighNumber leaves the randomizer null and this draw is skipped.
        if (creationTableRandomizer != null)//クラシックの場合は設定してないので、nullになっている。
        {
            this.creationTableRandomizer.NextWithReplacement();
        }

        // Precomputed visit orders for each axis, forward 0..n-1 and reversed n-1..0. For width 4
        // the reversed X order is {3,2,1,0}. The movesAvailable call that follows discards its
        // result.
        travalArrayX = new int[mapSizeX];
        travalArrayY = new int[mapSizeY];
        travalRArrayX = new int[mapSizeX];
        travalRArrayY = new int[mapSizeY];

        for (var i = 0; i < mapSizeX; ++i)
        {
            travalArrayX[i] = i;
            travalRArrayX[i] = (mapSizeX - 1) - i;
        }

        for (var i = 0; i < mapSizeY; ++i)
        {
            travalArrayY[i] = i;
            travalRArrayY[i] = (mapSizeY - 1) - i;
        }

        // 初期配置チェック
        this.movesAvailable();

    }

    /// <summary>
    /// Shared by every move. MovePanelTest picks the reversed order along the axis the blocks move
    /// toward.
    /// </summary>
    private int[] travalArrayX;
    private int[] travalArrayY;
    private int[] travalRArrayX;
    private int[] travalRArrayY;

    /// <summary>
    /// Also used by GetArray as the row stride.
    /// </summary>
    public int mapSizeX = 0;
    public int mapSizeY = 0;

    /// <summary>
    /// Row-major index with no bounds check. On a 4-wide board (1,2) gives 1 + 2*4 = 9, while an x
    /// of -1 or of mapSizeX wraps into the neighbouring row, so callers check bounds first.
    /// </summary>
    public int GetArray(int x, int y)
    {
        return x + (y * mapSizeX);
    }
    /// <summary>
    /// Set by postProcess when a time bomb reaches 0. MovePanelTest then turns it into over.
    /// </summary>
    public bool timeBombOver = false;
    /// <summary>
    /// Once set, MovePanelTest returns immediately and checkStageClear reports false.
    /// </summary>
    public bool over = false;
    /// <summary>
    /// Recomputed after every move and item use. While it is true, MovePanelTest and Start do
    /// nothing.
    /// </summary>
    public bool missionClear = false;
    /// <summary>
    /// Written only by Setup(string) and printed as the first line of printGrid.
    /// </summary>
    public string lastMapFile = string.Empty;
    /// <summary>
    /// シミュレーションを開始する。
    /// </summary>
    public void Start()
    {
        // Acts only while the game is still running.
        if (!over && !missionClear)
        {
            // The snapshot is refreshed immediately before the trials, so they start from the
            // current board.
            saveall();

            //advancedAI
            MovePanelTest(GetDirectionFromStageAI(), true);
        }
    }

    /// <summary>
    /// Builds a text dump of the board. Rows run from the highest y down, so larger y is drawn
    /// higher, and each row is a tile line followed by a block line.
    /// </summary>
    public void printGrid()
    {
        // A null lastMapFile would print as an empty header line.
        string str = lastMapFile + "\n\n";

        // Each pass writes one board row as a pair of lines: flags and floors, then blocks.
        for (var y = mapSizeY - 1; y > -1; --y)
        {
            string tline = string.Empty;
            string line = string.Empty;
            for (var x = 0; x < mapSizeX; ++x)
            {
                // Missing tiles, or tiles with no positive target and no floor, are both shown as
                // "-".
                if (tile[GetArray(x, y)] == null)
                {
                    tline += "-\t";
                }
                else
                {
                    string targetText, floorText;
                    targetText = floorText = string.Empty;
                    // Flags print as T followed by the target value, and floors as (F followed by
                    // the remaining hits).
                    if (tile[GetArray(x, y)].targetBlock > 0)
                    {
                        targetText = "T" + tile[GetArray(x, y)].targetBlock;
                    }
                    if (tile[GetArray(x, y)].floor > 0)
                    {
                        floorText = "(F" + tile[GetArray(x, y)].floor + ")";
                    }

                    if (string.IsNullOrEmpty(targetText) && string.IsNullOrEmpty(floorText))
                    {
                        tline += "-\t";
                    }
                    else
                    {
                        tline += targetText + floorText + "\t";
                    }
                }

                // Empty cells print as "x". Occupied cells print a Unity rich-text colour tag
                // around the label, followed by attribute markers.
                if (grid[GetArray(x, y)] == null)
                {
                    line += "x\t";
                }
                else
                {
                    string label = string.Empty;
                    string color = "white";
                    switch (grid[GetArray(x, y)].blockType)
                    {
                        case BlockType.None:
                            break;
                        case BlockType.Normal:
                            label = grid[GetArray(x, y)].uid.ToString();
                            // Only valid for uids that are powers of two from 2 to 4096. For
                            // example, 32 gives log2 5, which is index 4.
                            color = colormap[(int)(Mathf.Log((float)grid[GetArray(x, y)].uid, 2f)) - 1];
                            break;
                        case BlockType.Stone:
                            label = "S";
                            color = "silver";
                            break;
                        case BlockType.Wood:
                            label = "W";
                            color = "brown";
                            break;
                        case BlockType.Bush1:
                            label = "B1";
                            color = "green";
                            break;
                        case BlockType.Bush2:
                            label = "B2";
                            color = "green";
                            break;
                        case BlockType.Bush3:
                            label = "B3";
                            color = "green";
                            break;
                        case BlockType.Bush4:
                            label = "B4";
                            color = "green";
                            break;
                        default:
                            break;
                    }

                    string type = string.Empty;
                    switch (grid[GetArray(x, y)].attrType1)
                    {
                        case CellType1.None:
                            break;
                        case CellType1.Fruit:
                            type = "(F)";
                            break;
                        case CellType1.Bomb:
                            type = "(B)";
                            break;
                        case CellType1.Reverse:
                            type = "(R)";
                            break;
                        case CellType1.TimeBomb:
                            type = "(T" + grid[GetArray(x, y)].attrValue1 + ")";
                            break;
                        default:
                            break;
                    }

                    switch (grid[GetArray(x, y)].attrType2)
                    {
                        case CellType2.None:
                            break;
                        case CellType2.Vine:
                            type += "(V)";
                            break;
                        default:
                            break;
                    }

                    switch (grid[GetArray(x, y)].attrType3)
                    {
                        case CellType3.None:
                            break;
                        case CellType3.Leave1:
                            type += "(L1)";
                            break;
                        case CellType3.Leave2:
                            type += "(L2)";
                            break;
                        case CellType3.Leave3:
                            type += "(L3)";
                            break;
                        case CellType3.Leave4:
                            type += "(L4)";
                            break;
                        default:
                            break;
                    }

                    // The attribute markers are placed after the closing colour tag, so they print
                    // uncoloured.
                    line += "<color=" + color + ">" + label + "</color>" + type + "\t";
                }
            }

            str += tline + "\n" + line + "\n";
        }

        // These strings are empty unless the matching state is set, so they add nothing to the log
        // otherwise.
        string over_log = (over) ? ("GameOver!!") : string.Empty;
        string misson_log = (missionClear) ? ("MissionClear") : string.Empty;

        string misson_text = string.Empty;
        // Lists all 12 values from 2 to 4096 as target/cleared pairs, including values with no
        // target.
        for (var i = 0; i < 12; ++i)
        {
            // Mathf.Pow returns a float, so each value prints as 2, 4, 8 and so on.
            misson_text += string.Format(" {0}:{1}/{2},", Mathf.Pow(2, i + 1), targetNumber[i], targetNumberClear[i]);
        }

        // The Score line shows target then current score, and MoveLimit shows limit then moves
        // used. The Fruit, Tile, Flag and Bush lines show the clear counts, not the totals.
        string infoLog = string.Format("\r\nMapMissionType :     {0}\r\nScore :     {1}/{2}\r\nMoveLimit : {3}/{4}\r\nFruitCount: {5}\r\nTileCount:  {6}\r\nFlagCount:  {7}\r\nBushCount:  {8}\r\n\r\nComboCount: {9}\r\nHighNumber: {10}\r\n\r\n{13}\r\n\r\n{11}\r\n{12}\r\n", mapMissionType, targetScore1, score, moveLimit, moveCount, fruitClearCount, tileClearCount, flagClearCount, bushClearCount, comboCount, highNumber, over_log, misson_log, misson_text);
        str += "\n\n" + infoLog;

        Debug.Log(str);

        if (isLog)
        {
            AILogger.Instance.AddLog(str);
        }

        // Also writes to resultLogger when one is attached; copies always have it null.
        if (resultLogger != null)
        {
            resultLogger.AddResult(str);
        }
    }

    /// <summary>
    /// Result of the last MovePanelTest: true if anything moved or merged. GetDirectionFromStageAI
    /// reads it from each trial copy.
    /// </summary>
    public bool moveCountDown = false;

    /// <summary>
    /// Walls between adjacent cells. See CheckBricks for how a cell and a direction map to an
    /// index.
    /// </summary>
    public bool[] bricks;
    /// <summary>
    /// Written only by calcResultScore: 0 to 3.
    /// </summary>
    public int star = 0;

    /// <summary>
    /// Highest merged value so far, and how many merges produced exactly that value.
    /// </summary>
    public int bestMerge = 0;
    public int bestMergeCount = 0;

    /// <summary>
    /// Optional sink for printGrid output. It is not serialized, so copies have none.
    /// </summary>
    [NonSerialized]
    public AIResultLogger resultLogger;
    /// <summary>
    /// 盤面を押して、方向に応じてブロックが移動したり、消えたりする挙動のシミュレーションをする。
    /// </summary>
    /// <param name="drag_Direction"></param>
    public void MovePanelTest(DRAG_DIRECTION drag_Direction, bool isAuto = false)
    {
        // Checked before moving, so a non-Classic board with no moves left becomes over and the
        // drag is ignored.
        if (!missionClear && mapMissionType != MapMissionType.Classic && (moveLimit - moveCount) < 1)
        {
            over = true;
        }

        // A finished board is left unchanged.
        if (over || missionClear)
        {
            return;
        }

        // Runs before the NONE check, so even a NONE drag purges last turn's doomed blocks and
        // resets turnScore.
        MoveReset();

        //移動
        if (DRAG_DIRECTION.NONE == drag_Direction)
        {
            return;
        }

        // 移動先のベクタを取得
        IntVector vector = getVector(drag_Direction);

        // マスの順番を縦x横で判定しなくてはいけない
        int[] traversalsX = travalArrayX;
        // Default orders serve the negative directions, which visit low coordinates first.
        int[] traversalsY = travalArrayY;

        // 移動方向で終着点が左右で判定順が変わる(右の場合はマスを右から順に判定していく)
        if (vector.x == 1)
        {
            // Moving toward +x, visiting the cells nearest the destination edge first lets each
            // block slide against blocks that have already settled. For example, on width 4 the
            // order is x = 3, 2, 1, 0.
            traversalsX = travalRArrayX;
        }

        // 移動方向で終着点が上下で判定順が変わる(下の場合はマスを下から順に判定していく)
        if (vector.y == 1)
        {
            // The same rule applies when moving toward +y.
            traversalsY = travalRArrayY;
        }

        // 移動したかどうかのフラグ
        bool isMoved = false;

        // マージしたかどうかのフラグ
        bool isMerged = false;

        // 各マスを走査していく
        for (int x_t = 0; x_t < mapSizeX; x_t++)
        {
            // Only one axis of the vector is non-zero, so the order along the other axis does not
            // affect the result.
            for (int y_t = 0; y_t < mapSizeY; y_t++)
            {
                // Maps the loop counters to real coordinates through the chosen orders.
                int x = traversalsX[x_t];
                int y = traversalsY[y_t];


                // 位置情報を取
                IntVector cell = new IntVector(x, y);
                // Blocks visited later see the grid as already updated by earlier moves and merges
                // in this pass.
                SimCell tile = grid[GetArray(x, y)];

                // マスが空でない場合は更新する
                if (tile != null)
                {
                    // 移動できるところまで最遠部を探す
                    FarthestData fd = FindFarthestPosition(cell, vector);
                    // Null when the slide ends at the board edge, at an empty cell or at a wall,
                    // because the wall case leaves next at (-1,-1) and getCellContent rejects it.
                    SimCell farthestTile = getCellContent(fd.next);

                    // マージ出来る場合は実行する
                    // Merger
                    if (farthestTile != null && farthestTile.uid == tile.uid && tile.attrType3 == CellType3.None && tile.attrType2 == CellType2.None && tile.blockType == BlockType.Normal && farthestTile.attrType3 == CellType3.None && (farthestTile.blockType == BlockType.Normal) && (!farthestTile.isMergedFrom) && !farthestTile.willbedestroy)
                    {
                        // マージをしたので、マージフラグをたてる
                        isMerged = true;
                        // The source's slot is cleared and a new block, or a doomed target in the
                        // bomb case, takes the target slot.
                        mergeProcess(tile, farthestTile);
                    }
                    else
                    {
                        // 移動出来る場合は実行する
                        if (tile.position.x != fd.farthest.x || tile.position.y != fd.farthest.y)
                        {
                            // Only Normal and Wood blocks without a vine slide. Stone, bushes and
                            // vined blocks stay where they are even when space is free.
                            if ((tile.blockType == BlockType.Normal || tile.blockType == BlockType.Wood) && tile.attrType2 == CellType2.None)
                            {
                                isMoved = true;
                                moveTile(tile, fd.farthest);
                            }
                        }
                    }
                }
            }
        }

        // Combo rises on any move with a merge, resets on a move that only slides, and is
        // unchanged when nothing happens.
        if (isMerged)
        {
            comboCount++;
        }
        else if (isMoved)
        {
            // Resetting only when something moved keeps the combo alive through a blocked drag.
            comboCount = 0;
        }


        // 移動もしくはマージしているかどうか
        moveCountDown = isMoved || isMerged;

        // Runs even when nothing moved. Flags are still checked, but time bombs tick only when the
        // argument is true.
        postProcess(moveCountDown);

        // Only an effective move scores the combo, uses a move and plays the sound.
        if (moveCountDown)
        {
            calccomboScore();

            // This counter is what the move-limit checks compare against moveLimit.
            moveCount++;

            if (isReal)
                ActionSet.AddAction(SFX.REAL_MOVE_SOUND, true);
        }

        // If the move actually succeeded, insert a new tile.
        GetHighNumber();//ミッション判定すればいいだけかもしれない。

        // 新規ブロックを登場させるかどうか
        // 既に存在するかどうかの判定
        missionClear = checkStageClear();

        // Simulated boards add the end-of-stage bonus immediately, so AI trials that clear a stage
        // are scored with it.
        if (missionClear && !isReal)
        {
            calcResultScore();
        }

        // New blocks appear only after an effective move that did not clear the stage,
        // creationLimit of them. Each waits for a free or doomed slot.
        if (moveCountDown && !missionClear)
        {
            // If the board fills partway through, addRandomTile silently adds nothing for the
            // remaining iterations.
            for (int i = 0; i < creationLimit; ++i)
            {
                this.addRandomTile();
            }
        }

        // 動く場所がなくなったらゲームオーバー
        if (!missionClear && !this.movesAvailable())
        {
            // No empty or doomed cell combined with no merge, or no merge and no slide, ends the
            // game.
            over = true;
        }

        // A time bomb reaching zero during this move ends the game, unless the stage was cleared
        // in the same move.
        if (!missionClear && timeBombOver)
        {
            over = true;
        }

        // This is only the presentation event for running out of moves. over itself is set by the
        // check at the top of the next call.
        if (!missionClear && mapMissionType != MapMissionType.Classic && (moveLimit - moveCount) < 1 && isReal)
        {
            ActionSet.AddAction(ActionType.GAMEOVER, 0, 0f, new IntVector(0, 0));
        }

        // Reports what AddScore gathered since MoveReset: merges, combo and any end bonus.
        if (turnScore > 0 && isReal)
        {
            ActionSet.AddAction(ActionType.SCORE_TURN, turnScore, 0f, new IntVector(0, 0));
        }

        // Simulated boards log themselves after every move.
        if (!isReal)
        {
            printGrid();
        }
    }

    /// <summary>
    /// Prepares the board for a new action. Called by MovePanelTest and every item.
    /// </summary>
    public void MoveReset()
    {
        //add
        turnScore = 0;

        // Go through each tile in the grid,
        for (int i = 0; i < this.mapSizeX; i++)
        {
            // Blocks marked willbedestroy during the previous action are removed here, one action
            // after being marked.
            for (int j = 0; j < this.mapSizeY; j++)
            {
                //Past position listing
                if (grid[GetArray(i, j)] != null)
                {
                    //add 消滅予定チェック
                    if (grid[GetArray(i, j)].willbedestroy)
                    {
                        // A bomb target, a Basic-mission block, or a Bush1 cleared last turn
                        // disappears at this point.
                        grid[GetArray(i, j)] = null;
                    }
                    else
                    {
                        // Clears the merge flags so these blocks can merge again in this action.
                        grid[GetArray(i, j)].mergedFrom = null;
                        grid[GetArray(i, j)].isMergedFrom = false;
                        // Copies the values, not the reference, so later changes to position do
                        // not alter previousPosition.
                        grid[GetArray(i, j)].previousPosition.x = grid[GetArray(i, j)].position.x;
                        grid[GetArray(i, j)].previousPosition.y = grid[GetArray(i, j)].position.y;

                        // addTile is not reset here.
                        grid[GetArray(i, j)].removeTile = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// End-of-stage bonus. Each unused move is turned into one random doubling plus 100 points,
    /// then every surviving Normal block adds twice its value, and stars are awarded.
    /// </summary>
    public void calcResultScore()
    {
        // Negative or zero when no moves remain, as on Classic maps with a 0 limit, in which case
        // the loop below does not run.
        int remain = moveLimit - moveCount;
        int addScore = 0;
        int addValueScore = 0;

        // For example, with limit 10 and 8 used there are two doublings and +200. If both hit a 2
        // (2 to 4 to 8) and the board ends as {8, 8}, the value pass adds 32, for +232 in total.
        for (int i = 0; i < remain; ++i)
        {
            List<SimCell> scByBlock = new List<SimCell>();

            foreach (SimCell sc in grid)
            {
                // Only plain-valued Normal blocks below 1024 can be doubled, so the doubling never
                // produces more than 2048.
                if (sc != null && !sc.willbedestroy && sc.blockType == BlockType.Normal && sc.uid < 1024)
                {
                    scByBlock.Add(sc);
                }
            }

            if (scByBlock.Count > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so each eligible block
                // is equally likely.
                var idx = UnityEngine.Random.Range(0, scByBlock.Count);
                scByBlock[idx].uid = scByBlock[idx].uid * 2;
            }

            // The 100 points are added even when no block could be doubled.
            addScore += 100;
        }

        // Blocks are valued after the doublings. Doomed and non-Normal blocks add nothing.
        foreach (SimCell sc in grid)
        {
            if (sc != null && !sc.willbedestroy && sc.blockType == BlockType.Normal)
            {
                addValueScore += sc.uid * 2;
            }
        }

        // Goes through AddScore, so the bonus also counts toward this turn's turnScore.
        AddScore(addScore + addValueScore);

        // Checked from three stars down, so the highest threshold reached wins. A score below
        // targetScore1 leaves 0.
        star = 0;
        if (score >= targetScore3)
        {
            star = 3;
        }
        else if (score >= targetScore2)
        {
            star = 2;
        }
        else if (score >= targetScore1)
        {
            star = 1;
        }
    }

    /// <summary>
    /// ステージのクリア条件を満たしたかどうかを確認する。
    /// </summary>
    /// <returns></returns>
    public bool checkStageClear()
    {
        // Each mission type has its own test. Classic and any unhandled type never report a clear.
        bool tempStageClear = false;

        // move over
        if (over)
            return false;

        // checking mission clear
        switch (mapMissionType)
        {
            // Every value with a positive target must have exactly that many clears; values with
            // target 0 are ignored.
            case MapMissionType.Basic:
                bool basicclear = true;
                // Stops at the first value still missing clears.
                for (var i = 0; i < 12; ++i)
                {
                    if (targetNumber[i] > 0 && targetNumber[i] != targetNumberClear[i])
                    {
                        basicclear = false;
                        break;
                    }
                }
                tempStageClear = basicclear;
                break;
            // CheckFlag nulls each tile once its flag is met, so the stage is cleared when no tile
            // with a positive targetBlock remains.
            case MapMissionType.Flag:
                bool flagclear = true;
                // Scans every tile without stopping early, so the cost grows with the board size.
                foreach (TileData td in tile)
                {
                    //ここすげー時間かかっているかも
                    if (td != null && td.targetBlock > 0)
                    {
                        flagclear = false;
                    }
                }
                tempStageClear = flagclear;
                //すべてのタイルがtargetBlock == -1まで逝くとクリアっぽい
                break;
            // Cleared once the score reaches targetScore1.
            case MapMissionType.Score:
                tempStageClear = (targetScore1 <= score);
                // The live board queues CLEAR_MISSION on every call while the condition holds.
                if (tempStageClear && isReal)
                {
                    ActionSet.AddAction(ActionType.CLEAR_MISSION, 0, 0f, new IntVector(0, 0));
                }
                break;
            // Cleared when no surviving block carries fruit; doomed blocks do not count.
            case MapMissionType.Fruit:
                bool fruitclear = true;
                foreach (SimCell sc in grid)
                {
                    if (sc != null && !sc.willbedestroy && sc.attrType1 == CellType1.Fruit)
                    {
                        fruitclear = false;
                    }
                }
                tempStageClear = fruitclear;
                break;
            // CheckFloor nulls a tile once its floor reaches 0, so the stage is cleared when no
            // floor remains.
            case MapMissionType.Tile:
                bool tileclear = true;
                foreach (TileData td in tile)
                {
                    //ここすげー時間かかっているかも
                    if (td != null && td.floor > 0)
                    {
                        tileclear = false;
                    }
                }
                tempStageClear = tileclear;
                //すべてのタイルがfloor == 0まで逝くとクリアっぽい
                break;
            // Cleared when no surviving Bush1 to Bush4 remains. Bush1 blocks marked doomed this
            // turn already count as gone.
            case MapMissionType.Bush:
                bool bushclear = true;
                foreach (SimCell sc in grid)
                {
                    if (sc != null && !sc.willbedestroy && sc.blockType >= BlockType.Bush1 && sc.blockType <= BlockType.Bush4)
                    {
                        bushclear = false;
                    }
                }
                tempStageClear = bushclear;
                break;
            // Classic falls through here, so it can only end through over.
            default:
                break;
        }

        return tempStageClear;
    }

    /// <summary>
    /// Builds a weighted picker over the values 2 to 4096 from the group matching id. Within that
    /// group it takes the entry whose highNumber equals the current highest, otherwise the last
    /// entry below it, otherwise the first entry.
    /// </summary>
    private Weighted_Randomizer.IWeightedRandomizer<int> UpdateCreationTable(int id, int highNumber)
    {
        int[] crtable = null;

        // If several groups share the id, the last one wins. If none match, crtable stays null and
        // the loop below throws.
        foreach (CreationLevelGroup group in creationTable.table)
        {
            if (group.id == id)
            {
                //cretionTableをランダムで登場させるように設定する。

                for (int i = 0; i < group.group.Count; ++i)
                {
                    // The walk treats the entries as sorted by ascending highNumber. For example,
                    // with entries 16, 64 and 256 and a highest of 128, the 64 entry is used.
                    if (group.group[i].highNumber == highNumber)
                    {
                        crtable = group.group[i].creationTable;
                        break;
                    }
                    else if (group.group[i].highNumber > highNumber)
                    {
                        // Highest below the first entry's highNumber, for example 8 against 16, so
                        // the first entry is used.
                        if (i == 0)
                        {
                            crtable = group.group[i].creationTable;
                        }
                        else
                        {
                            crtable = group.group[i - 1].creationTable;
                        }
                        break;
                    }
                    else//最後のパターン　必ずhighNumber以下の値を取る
                    {
                        // Highest above every entry, for example 512 against 256, so the walk ends
                        // holding the last entry.
                        crtable = group.group[i].creationTable;
                    }
                }
            }
        }

        // DynamicWeightedRandomizer from the Weighted_Randomizer library. Add registers a key with
        // its weight, and NextWithReplacement draws without removing it.
        Weighted_Randomizer.IWeightedRandomizer<int> randomizer = new Weighted_Randomizer.DynamicWeightedRandomizer<int>();

        string debugText = "highnum : " + highNumber + " set : ";
        // crtable must hold at least 12 weights; weight i is given to block value 2^(i+1).
        for (int i = 0; i < 12; ++i)
        {
            debugText += crtable[i] + ",";
            // For example, i = 0 adds value 2 with weight crtable[0], and i = 11 adds 4096.
            randomizer.Add((int)Mathf.Pow(2, (i + 1)), crtable[i]);
        }

        return randomizer;
    }

    /// <summary>
    /// Finds the largest surviving Normal value and rebuilds the spawn table when it changes. Must
    /// run after each move and before spawning so new blocks match the current board.
    /// </summary>
    public void GetHighNumber()
    {
        // Stays 0 on a board with no Normal blocks.
        int highest = 0;

        for (int x = 0; x < this.mapSizeX; x++)
        {
            for (int y = 0; y < this.mapSizeY; y++)
            {
                SimCell tile = grid[GetArray(x, y)];
                // Doomed blocks are ignored, so a block consumed this turn no longer sets the
                // level.
                if (tile != null && !tile.willbedestroy && (tile.blockType == BlockType.Normal) && highest < tile.uid)
                {
                    highest = tile.uid;
                }
            }
        }

        // cretionTableを変えるタイミング
        if (highNumber != highest)
        {
            // num数変わってる
            highNumber = highest;

            //高確率で出現するブロックを改変（クラシックの場合は除外）とタイムアタック対応
            if(mapMissionType != MapMissionType.Classic)
            {
                // Any change, up or down, rebuilds the table. Classic keeps the null randomizer
                // and its 2 or 4 fallback.
                creationTableRandomizer = UpdateCreationTable(creationTableID, highNumber);
            }
        }
    }


    /// <summary>
    /// combo
    /// </summary>
    public void calccomboScore()
    {
        // Starting from the second merging move in a row, each merging move adds 10 times the
        // combo: 20, 30, and so on.
        if (comboCount > 1)
        {
            AddScore(comboCount * 10);
            if (isReal)
                ActionSet.AddAction(ActionType.COMBO, comboCount, 0f, new IntVector(0, 0));
        }

        // Exact milestones only. For example, combo 5 gives 50 + 100 = 150 for that move, while 6
        // gives 60.
        if (comboCount == 5)
        {
            AddScore(100);
            if (isReal)
                ActionSet.AddAction(ActionType.PRASING, comboCount, 0f, new IntVector(0, 0));
        }
        else if (comboCount == 10)
        {
            AddScore(200);
            if (isReal)
                ActionSet.AddAction(ActionType.PRASING, comboCount, 0f, new IntVector(0, 0));
        }
        else if (comboCount == 15)
        {
            AddScore(300);
            if (isReal)
                ActionSet.AddAction(ActionType.PRASING, comboCount, 0f, new IntVector(0, 0));
        }
    }

    /// <summary>
    /// add  マージや移動の後盤面を評価していく　
    /// </summary>
    /// <param name="isMoved"></param>
    public void postProcess(bool isMoved)
    {
        // Runs after the slide and merge pass. Every surviving block is tested against its tile's
        // flag; fresh merges also hit the floor below them and damage bushes and leaves on the
        // four neighbours.
        for (int x = 0; x < this.mapSizeX; x++)
        {
            for (int y = 0; y < this.mapSizeY; y++)
            {
                // Scratch field shared with the availability checks, so it is only valid inside
                // this loop.
                tempTile = grid[GetArray(x, y)];

                //タイルを敷き詰める計算
                if (tempTile != null && !tempTile.willbedestroy)
                {
                    //mission check
                    CheckFlag(tempTile);

                    // マージした場合はマス数
                    if (tempTile.isMergedFrom)
                    {
                        // One floor level is broken for each merge landing on the cell.
                        CheckFloor(tempTile.position);

                        // Casting 1 to 4 visits the four orthogonal neighbours.
                        for (int j = 0; j < 4; ++j)
                        {
                            // The vector comes from the shared vectorMap, and is only read here.
                            tempVector = getVector((DRAG_DIRECTION)j + 1);
                            tempCell.x = tempTile.position.x + tempVector.x;
                            tempCell.y = tempTile.position.y + tempVector.y;

                            // From here tempVector is the neighbour position, not a direction.
                            // Walls are not checked, so neighbours behind a wall are still hit.
                            tempVector = tempCell;
                            // A bush or leaf beside a merge loses one level, whatever its value.
                            if (WithinBounds(tempVector) && grid[GetArray(tempVector.x, tempVector.y)] != null)
                            {
                                //ここでタイルとブッシュと葉っぱを調べればいいんじゃないか？
                                CheckBush(grid[GetArray(tempVector.x, tempVector.y)]);
                                CheckLeaves(grid[GetArray(tempVector.x, tempVector.y)]);
                            }
                        }
                    }

                    // Ticks only on moves that moved or merged.
                    if (isMoved && tempTile.attrType1 == CellType1.TimeBomb)
                    {
                        tempTile.attrValue1--;

                        // The bomb fires only when its counter lands exactly on 0, so a counter
                        // that starts at 0 or below counts down without firing.
                        if (tempTile.attrValue1 == 0)
                        {
                            timeBombOver = true;
                            if (isReal)
                                ActionSet.AddAction(ActionType.PARTICLE, (int)ParticleID.TIMEBOMB_MIRYOCLEAR, 0f, tempTile.position);
                        }
                        else
                        {
                            if (isReal)
                                ActionSet.AddAction(new SFXPlayData(SFX.TICK_TIMEBOMB, true));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A block resting on a flag tile whose target equals its uid clears that flag and removes the
    /// tile.
    /// </summary>
    private void CheckFlag(SimCell cell)
    {
        TileData tileData = tile[GetArray(cell.position.x, cell.position.y)];
        if (tileData == null)
        {
            return;
        }

        // Requires an exact value match. For example, a 32 on a T32 tile clears it, while a 64 on
        // it does not.
        if (tileData.targetBlock > 0 && tileData.targetBlock == cell.uid)
        {
            if (!cell.willbedestroy)
            {
                flagClearCount++;
                // ターゲット減らす
                int idx = (int)Mathf.Log((float)tileData.targetBlock, 2f) - 1;
                // Same log2 indexing as targetNumber, so a 32 flag adds to index 4.
                targetNumberClear[idx]++;
                if (isReal)
                    ActionSet.AddAction(ActionType.CLEAR_FLAG, flagCount - flagClearCount, cell.uid, cell.position);

                // Removing the tile makes the flag count only once and lets the Flag check in
                // checkStageClear pass.
                tile[GetArray(cell.position.x, cell.position.y)] = null;
            }
        }
    }

    /// <summary>
    /// Breaks one floor level at the position. A floor of 3 needs three hits from merges or floor
    /// bombs.
    /// </summary>
    public void CheckFloor(IntVector position)
    {
        TileData tileData = tile[GetArray(position.x, position.y)];
        if (tileData == null)
            return;

        // Tiles with no floor, such as flag-only tiles, are left alone.
        if (tileData.floor > 0)
        {
            tileData.floor--;
            if (isReal)
                ActionSet.AddAction(ActionType.BREAK_TILE, tileData.floor, 0f, position);

            // Reaching zero counts a clear and removes the tile; the clear event is shown only on
            // Tile maps.
            if (tileData.floor == 0)
            {
                tileClearCount++;
                if (mapMissionType == MapMissionType.Tile && isReal)
                    ActionSet.AddAction(ActionType.CLEAR_TILE, tileCount - tileClearCount, 0f, position);

                tile[GetArray(position.x, position.y)] = null;
            }
        }
    }

    /// <summary>
    /// Lowers a bush by one level. Bush1 is marked doomed and counted as cleared, so bushClearCount
    /// only changes at the last level.
    /// </summary>
    private void CheckBush(SimCell cell)
    {
        if (cell == null || cell.willbedestroy)
        {
            return;
        }

        // Any other block type, including Normal blocks, is left unchanged.
        switch (cell.blockType)
        {
            // The block stays in its slot until the next MoveReset, but checkStageClear already
            // ignores it.
            case BlockType.Bush1:
                bushClearCount++;
                if (isReal)
                    ActionSet.AddAction(ActionType.BREAK_BUSH, -1, 0f, cell.position);

                if (isReal)
                    ActionSet.AddAction(ActionType.CLEAR_BUSH, bushCount - bushClearCount, 0f, cell.position);
                // Indexed through the grid, which holds this same block at its position.
                grid[GetArray(cell.position.x, cell.position.y)].willbedestroy = true;
                break;
            // The higher levels step down one at a time, from Bush4 to Bush3 to Bush2 to Bush1.
            case BlockType.Bush2:
                cell.blockType = BlockType.Bush1;
                if (isReal)
                    ActionSet.AddAction(ActionType.BREAK_BUSH, (int)cell.blockType - 1, 0f, cell.position);
                break;
            case BlockType.Bush3:
                cell.blockType = BlockType.Bush2;
                if (isReal)
                    ActionSet.AddAction(ActionType.BREAK_BUSH, (int)cell.blockType - 1, 0f, cell.position);
                break;
            case BlockType.Bush4:
                cell.blockType = BlockType.Bush3;
                if (isReal)
                    ActionSet.AddAction(ActionType.BREAK_BUSH, (int)cell.blockType - 1, 0f, cell.position);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Strips one leaf level from a block. Unlike CheckBush it does not skip doomed blocks.
    /// </summary>
    private void CheckLeaves(SimCell cell)
    {
        if (cell == null)
        {
            return;
        }

        // Blocks without leaves fall to the default case and are unchanged.
        switch (cell.attrType3)
        {
            // The last level is removed entirely, so the block can merge again.
            case CellType3.Leave1:
                if (isReal)
                    ActionSet.AddAction(ActionType.BREAK_LEAF, -1, 0f, cell.position);
                if (isReal)
                    ActionSet.AddAction(ActionType.CLEAR_LEAF, 0, 0f, cell.position);
                cell.attrType3 = CellType3.None;
                break;
            // These three share the step down to the next lower leaf level.
            case CellType3.Leave2:
            case CellType3.Leave3:
            case CellType3.Leave4:
                if (isReal)
                    ActionSet.AddAction(ActionType.BREAK_LEAF, (int)cell.blockType - 1, 0f, cell.position);
                // Decrements the enum value, so Leave3 becomes Leave2.
                cell.attrType3--;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// bricks describes a grid of doubled coordinates: cell (x,y) sits at (2x,2y), and the wall
    /// toward a neighbour sits halfway, at (2x+dx, 2y+dy), in rows 2W-1 wide.
    /// </summary>
    private bool CheckBricks(int x, int y, IntVector vector)
    {
        // Moves from cell coordinates to the doubled grid.
        x *= 2;
        y *= 2;

        x += vector.x;
        y += vector.y;
        // For a 4-wide board, rowWidth is 7. Cell (1,2) moving (1,0) gives x = 3, y = 4, and index
        // 3 + 4*7 = 31.
        int rowWidth = (mapSizeX - 1) + mapSizeX;//3*2 -1
        // Row-major in the doubled grid, in the same form as GetArray.
        int index = x + y * rowWidth;

        // Any index outside the array means no wall, so an empty array allows every move.
        if (bricks.Length > index && index > -1)
        {
            return bricks[index];
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Reset by MoveReset, and reported as SCORE_TURN at the end of a live move.
    /// </summary>
    public int turnScore = 0;
    /// <summary>
    /// Every score change goes through here, so the turn total and the running score stay in step.
    /// </summary>
    public void AddScore(int addScore)
    {
        turnScore += addScore;
        score += addScore;
    }

    /// <summary>
    /// Scratch fields shared by several methods; their contents do not survive between calls.
    /// </summary>
    SimCell tempTile;
    IntVector tempVector;

    #region proceess test 後処理部分

    /// <summary>
    /// source is the sliding block and target the one it hits. The combined attribute decides
    /// whether both vanish (bomb), the value halves (reverse) or it doubles; the result takes the
    /// target's slot and the source slot is cleared.
    /// </summary>
    public void mergeProcess(SimCell source, SimCell target)
    {
        // source(入力タイル)
        // target(移動先のタイル)
        // Mutate the value and record the values that made up this new value.
        // Update the array to reflect the move.

        if (source.attrType1 == CellType1.Fruit)
        {
            // Fruit on either side counts as cleared by the merge, so two fruit blocks merging
            // count twice.
            fruitClearCount++;
            if (isReal)
                ActionSet.AddAction(ActionType.CLEAR_FRUIT, fruitCount - fruitClearCount, 0f, target.position);
        }

        // Fruit on the stationary block is counted as well.
        if (target.attrType1 == CellType1.Fruit)
        {
            fruitClearCount++;
            if (isReal)
                ActionSet.AddAction(ActionType.CLEAR_FRUIT, fruitCount - fruitClearCount, 0f, target.position);
        }

        //マージ側のスピエクト属性を取得
        CellType1 celltype1 = MergeCellType(source.attrType1, target.attrType1);

        // The vine on a target is only shown as an effect here; the merged block is new and
        // carries no vine.
        if (target.attrType2 == CellType2.Vine)
        {
            if (isReal)
                ActionSet.AddAction(ActionType.PARTICLE, (int)ParticleID.VINE_MERGE, 0f, target.position);
        }

        // Bomb: no score. The source leaves at once and the target is marked doomed, so
        // postProcess skips it and it disappears at the next MoveReset.
        if (celltype1 == CellType1.Bomb)
        {
            // Clearing the source slot keeps a block from sitting in two slots.
            grid[GetArray(source.position.x, source.position.y)] = null;
            target.willbedestroy = true;
            target.mergedFrom = new SimCell[2] { source, target };
            target.isMergedFrom = true;

            if (isReal)
                ActionSet.AddAction(ActionType.PARTICLE, (int)ParticleID.BOMB_MERGE, 0f, target.position);
        }
        else if (celltype1 == CellType1.Reverse)//リバース
        {
            // A 2 is treated as a 4 first, so halving never goes below 2.
            if (source.uid == 2)//2048ブロックが2/4反転の場合の仕様を決めてなかったから待って　いやめんどいから容赦なく
                source.uid = 4;

            // For example, two 8s with a reverse give 4, and two 2s give 2. The new block starts
            // with default attributes, dropping those of both inputs.
            SimCell mergedCell = new SimCell(source.uid / 2, target.position);
            mergedCell.mergedFrom = new SimCell[2] { source, target };
            mergedCell.isMergedFrom = true;

            if (isReal && mapMissionType == MapMissionType.Classic)
                ActionSet.AddAction(ActionType.BLOCKCREATE, 0, mergedCell.uid, tempVector, true);

            // Uses the possibly raised source value. Two 8s give 8/4*2 = 4 points, and two 2s give
            // 2.
            AddScore(source.uid / 4 * 2);
            if (isReal)
                ActionSet.AddAction(ActionType.SCORE, source.uid / 4 * 2, 0f, mergedCell.position);

            // Writes the target slot before clearing the source slot; the two positions always
            // differ.
            grid[GetArray(mergedCell.position.x, mergedCell.position.y)] = mergedCell;
            grid[GetArray(source.position.x, source.position.y)] = null;
            if (mapMissionType == MapMissionType.Basic)
                MissionCheck(mergedCell);
        }
        else
        {
            // A plain or time-bomb merge doubles the value, and the new block starts with default
            // attributes, so a time bomb is disarmed by merging.
            SimCell mergedCell = new SimCell(source.uid * 2, target.position);
            mergedCell.mergedFrom = new SimCell[2] { source, target };
            mergedCell.isMergedFrom = true;
            // Values are capped at 4096, the last entry of every 12-value table.
            if (mergedCell.uid > 4096)
                mergedCell.uid = 4096;

            if (isReal && mapMissionType == MapMissionType.Classic)
            {
                ActionSet.AddAction(ActionType.BLOCKCREATE, 0, mergedCell.uid, tempVector, true);
                if (mergedCell.uid == 4096)
                {
                    ActionSet.AddAction(ActionType.ENDING, 0, 0f, mergedCell.position);
                }
            }

            if (celltype1 == CellType1.TimeBomb)
            {
                if (isReal)
                    ActionSet.AddAction(ActionType.PARTICLE, (int)ParticleID.TIMEBOMB_MERGE, 0f, mergedCell.position);
            }

            // Uses the uncapped double. Two 2048s give a 4096 worth 4096, and two 4096s stay 4096
            // but score 8192.
            AddScore(source.uid * 2);
            if (isReal)
                ActionSet.AddAction(ActionType.SCORE, source.uid * 2, 0f, mergedCell.position);

            // Records the capped value.
            RecoredBestMerge(mergedCell.uid);

            // On Basic maps the result is then checked against the targets and may be consumed at
            // once.
            grid[GetArray(mergedCell.position.x, mergedCell.position.y)] = mergedCell;
            grid[GetArray(source.position.x, source.position.y)] = null;

            if (mapMissionType == MapMissionType.Basic)
                MissionCheck(mergedCell);
        }
    }

    /// <summary>
    /// Tracks the highest merged value and how many times it has been reached. A new high resets
    /// the count to 1.
    /// </summary>
    private void RecoredBestMerge(int uid)
    {
        if (bestMerge < uid)
        {
            bestMerge = uid;
            bestMergeCount = 1;
        }
        else if (bestMerge == uid)
        {
            bestMergeCount++;
        }
    }

    /// <summary>
    /// クリア条件を達成できないといけないオブジェクトのチェックをする。
    /// </summary>
    /// <param name="cell"></param>
    public void MissionCheck(SimCell cell, bool isNewBlock = false)
    {
        // uid must be a power of two from 2 to 4096 for the index to fall within 0 to 11.
        int idx = (int)Mathf.Log((float)cell.uid, 2f) - 1;
        int left = targetNumber[idx] - targetNumberClear[idx];
        // Only values still short of their target are consumed; values with no target or already
        // met stay on the board.
        if (left > 0)
        {
            if (isReal)
                if (isNewBlock)
                    ActionSet.AddAction(ActionType.CLEAR_BASICMISSION_AFTER, left, cell.uid, cell.position,false);
                else
                    ActionSet.AddAction(ActionType.CLEAR_BASICMISSION, left, cell.uid, cell.position, true);

            // The block counts immediately and is removed at the next MoveReset.
            grid[GetArray(cell.position.x, cell.position.y)].willbedestroy = true;
            targetNumberClear[idx]++;
        }
    }

    /// <summary>
    /// Remaining goal count for the current mission. Only Basic and Flag use the block value; every
    /// other type ignores it.
    /// </summary>
    public int GetLeftMissionCount(int blocknum)
    {
        // Computed for every mission type, so blocknum must be a power of two from 2 to 4096 even
        // when it is not used.
        int idx = (int)Mathf.Log((float)blocknum, 2f) - 1;
        switch (mapMissionType)
        {
            case MapMissionType.Basic:
                return (targetNumber[idx] - targetNumberClear[idx]);
            case MapMissionType.Flag:
                return (targetNumber[idx] - targetNumberClear[idx]);
            case MapMissionType.Fruit:
                return (fruitCount - fruitClearCount);
            case MapMissionType.Tile:
                return (tileCount - tileClearCount);
            case MapMissionType.Bush:
                return (bushCount - bushClearCount);
            default:
                return 0;
        }
    }


    /// <summary>
    /// Combines the main attributes of two merging blocks: Bomb beats everything, two Reverses
    /// cancel, one Reverse wins, and any other pair of non-None types gives None.
    /// </summary>
    CellType1 MergeCellType(CellType1 cellType1, CellType1 cellType2)
    {
        // When either side is None, the result is the two types OR-ed together.
        if (cellType1 == CellType1.None || cellType2 == CellType1.None)
        {
            return cellType1 | cellType2;
        }
        else if (cellType1 == CellType1.Bomb || cellType2 == CellType1.Bomb)
        {
            // A Bomb on either side, even against a Reverse, makes the merge destroy both blocks.
            return CellType1.Bomb;
        }
        else if (cellType1 == CellType1.Reverse && cellType2 == CellType1.Reverse)
        {
            // A reverse meeting a reverse gives a normal doubling merge.
            return CellType1.None;
        }
        else if (cellType1 == CellType1.Reverse || cellType2 == CellType1.Reverse)
        {
            // One Reverse against Fruit or TimeBomb halves the value.
            return CellType1.Reverse;
        }

        // For example, Fruit with TimeBomb, or two TimeBombs, end here and give a normal merge.
        return CellType1.None;
    }

    /// <summary>
    /// Moves a block by reference: the old slot is nulled and the block's own position vector is
    /// rewritten in place.
    /// </summary>
    public void moveTile(SimCell tile, IntVector cell)
    {
        grid[GetArray(tile.position.x, tile.position.y)] = null;
        grid[GetArray(cell.x, cell.y)] = tile;
        tile.position.x = cell.x;
        tile.position.y = cell.y;
    }
    #endregion

    /// <summary>
    /// 暫定実装
    /// </summary>
    /// <returns></returns>
    public SimCell getCellContent(IntVector vector)
    {
        // Safe lookup returning null for a null vector, anything outside the board, or the (-1,-1)
        // marker.
        if (vector != null && vector.x < mapSizeX && vector.x > -1 && vector.y < mapSizeY && vector.y > -1)
        {
            return grid[GetArray(vector.x, vector.y)];
        }
        return null;
    }

    /// <summary>
    /// ブロックを設置する
    /// </summary>
    public void addRandomTile()
    {
        // Places one new block on a random free or doomed slot. Does nothing when the board has no
        // such slot.
        if (cellsAvailable())
        {
            int creationValue;

            // Non-Classic maps whose randomizer exists draw from the weighted table for the
            // current highest block.
            if (creationTableRandomizer != null && mapMissionType != MapMissionType.Classic)
            {
                creationValue = creationTableRandomizer.NextWithReplacement();
            }
            else
            {
                // Fallback: 2 with probability 0.9, otherwise 4.
                creationValue = (UnityEngine.Random.value < 0.9) ? 2 : 4;
            }

            // cellsAvailable has just succeeded, so randomAvailableCell returns a position here.
            SimCell tile = new SimCell(creationValue, randomAvailableCell());

            // Either an empty slot, or one whose block is doomed and is replaced at once.
            if (grid[GetArray(tile.position.x, tile.position.y)] == null)
            {
                grid[GetArray(tile.position.x, tile.position.y)] = tile;
            }
            else if (grid[GetArray(tile.position.x, tile.position.y)].willbedestroy)
            {
                // The replaced doomed block is kept on the new block for the rest of the turn.
                tile.removeTile = grid[GetArray(tile.position.x, tile.position.y)];
                grid[GetArray(tile.position.x, tile.position.y)] = tile;
            }

            if (isReal && mapMissionType == MapMissionType.Classic)
            {
                ActionSet.AddAction(ActionType.BLOCKCREATE, 0, tile.uid, tempVector, true);
            }

            // Live Basic boards check spawned blocks too, so a spawn of a still-needed value is
            // consumed immediately.
            if (isReal && mapMissionType == MapMissionType.Basic)
            {
                MissionCheck(tile, true);
            }
        }
    }

    /// <summary>
    /// ブロックを置くことができるマスを、ランダムで探して返す。
    /// </summary>
    /// <returns></returns>
    public IntVector randomAvailableCell()
    {
        // Collects every empty or doomed slot first, then picks one uniformly.
        emptyList.Clear();
        //イテレータをいじる事故を防ぐためにリストに保持しておく
        for (int i = 0; i < mapSizeX; i++)
        {
            for (int j = 0; j < mapSizeY; j++)
            {
                if (grid[GetArray(i, j)] == null)
                {
                    emptyList.Add(new IntVector(i, j));
                }
                else if (grid[GetArray(i, j)].willbedestroy)
                {
                    emptyList.Add(new IntVector(i, j));
                }
            }
        }

        // Returns null only on a board with no empty or doomed slot.
        if (emptyList.Count > 0)
        {
            // Random.value times the count, rounded down, gives an index into the list.
            return emptyList[(int)(UnityEngine.Mathf.Floor(UnityEngine.Random.value * emptyList.Count))];
        }
        return null;
    }

    /// <summary>
    /// 選択肢判定 移動できるところがあるかどうかt
    /// </summary>
    /// <returns></returns>
    public bool movesAvailable()
    {
        // All three checks run every time; the game continues when a merge exists, or when both a
        // free slot and a possible slide exist.
        bool hasEmptyCell = cellsAvailable();
        bool canMerge = tileMatchesAvailable();
        bool canMove = tileMoveAvailable();

        //移動条件
        //タイルを増やせるブロックがないなら
        if (!hasEmptyCell && !canMerge)
        {
            // A full board with no merge is stuck.
            return false;
        }

        //このターンで削除されるマスがないなら
        if (!canMerge && !canMove)
        {
            // Free space that no block can slide into, as when only stones or vined blocks border
            // it, also ends the game.
            return false;
        }

        // For example, a full board with one adjacent pair of equal plain blocks still has a move.
        return true;
    }

    /// <summary>
    /// ブロックを置くことのできる場所があるかどうかを調べる。
    /// </summary>
    public bool cellsAvailable()
    {
        // Returns at the first empty or doomed slot.
        for (int i = 0; i < mapSizeX; i++)
        {
            for (int j = 0; j < mapSizeY; j++)
            {
                var cell = grid[GetArray(i, j)];

                if (cell == null || cell.willbedestroy)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Counts empty slots plus plain Normal blocks with no attributes, ignoring willbedestroy.
    /// </summary>
    public int deleteCountCell()
    {
        int count = 0;

        // Go through each tile in the grid,
        for (int i = 0; i < mapSizeX; i++)
        {
            for (int j = 0; j < mapSizeY; j++)
            {
                var tile = grid[GetArray(i, j)];

                // Any attribute, such as fruit, vine or leaf, excludes a block from the count.
                if (tile == null || ((tile.blockType == BlockType.Normal) && (tile.attrType1 == CellType1.None) && (tile.attrType2 == CellType2.None) && (tile.attrType3 == CellType3.None)))
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// 判定バグ修正版
    /// </summary>
    /// <returns></returns>
    public bool tileMatchesAvailable()
    {
        // Looks for any orthogonally adjacent pair that could merge: equal uids, both Normal,
        // neither leafed, not both vined, no wall between, neither doomed.
        for (int x = 0; x < this.mapSizeX; x++)
        {
            for (int y = 0; y < this.mapSizeY; y++)
            {
                tempTile = grid[GetArray(x, y)];

                // Doomed blocks cannot start a merge.
                if (tempTile != null && !tempTile.willbedestroy)
                {
                    // All four neighbours are tested, so each pair is seen from both sides.
                    for (int i = 0; i < 4; i++)
                    {
                        tempVector = getVector((DRAG_DIRECTION)i + 1);
                        tempCell.x = x + tempVector.x;
                        tempCell.y = y + tempVector.y;
                        // Neighbours outside the board count as no block.
                        SimCell other = 
                            WithinBounds(tempCell) ? 
                            grid[GetArray(tempCell.x,tempCell.y)] : 
                            null;

                        // マージできるかどうか判定する
                        if (other != null && (other.blockType == BlockType.Normal) && !other.isLeaf && (tempTile.blockType == BlockType.Normal) && !tempTile.isLeaf)
                        {
                            // A vine on only one side still allows the pair, because a vined
                            // target can be merged into.
                            if ((!tempTile.isVine || !other.isVine))
                                if (other.uid == tempTile.uid && !CheckBricks(x, y, tempVector) && !other.willbedestroy)//判定部分なんかすでにダイレクトにできてるからなあ・・
                                {
                                    return true;
                                }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True if some block that can slide (Normal or Wood, not vined) has an empty or doomed
    /// neighbour with no wall between them.
    /// </summary>
    public bool tileMoveAvailable()
    {
        for (int x = 0; x < this.mapSizeX; x++)
        {
            for (int y = 0; y < this.mapSizeY; y++)
            {
                tempTile = grid[GetArray(x, y)];

                // Doomed blocks are not counted as movers.
                if (tempTile != null && !tempTile.willbedestroy)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        tempVector = getVector((DRAG_DIRECTION)i + 1);
                        tempCell.x = x + tempVector.x;
                        tempCell.y = y + tempVector.y;
                        // Outside the board the block itself stands in as the neighbour; it is
                        // non-null and not doomed, so an edge never counts as free space.
                        SimCell other = 
                            WithinBounds(tempCell) ? 
                            grid[GetArray(tempCell.x,tempCell.y)] : 
                            tempTile;

                        // A doomed neighbour counts as free, matching cellsAvailable.
                        if ((other == null || other.willbedestroy))
                        {
                            //移動要素
                            if (!tempTile.isVine && ((tempTile.blockType == BlockType.Normal) || (tempTile.blockType == BlockType.Wood)) && !CheckBricks(x, y, tempVector))
                            {
                                // One possible slide is enough.
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns a shared vectorMap entry; callers must not write to it.
    /// </summary>
    public IntVector getVector(DRAG_DIRECTION direction)
    {
        return vectorMap[(int)direction];
    }

    /// <summary>
    /// 探索アルゴリズム
    /// </summary>
    /// <param name="cellpos"></param>
    /// <param name="vector"></param>
    /// <returns></returns>
    public FarthestData FindFarthestPosition(IntVector cellpos, IntVector vector)
    {
        //プログラム上は移動不可能な場所をnullで指定しているが、
        //ゲームの画面を表示したときは、null かつ障害物がある場合 ・ null かつ 柵ブロックの場合　の二つの場合がありうるので注意。

        IntVector prevCell = new IntVector(0,0);
        // 最遠部を探す
        do
        {
            // cellpos is advanced in place, so callers pass a fresh vector. The slide continues
            // while the next cell is in bounds and null and no wall blocks the step; a doomed
            // block still blocks it.
            prevCell.x = cellpos.x;
            prevCell.y = cellpos.y;
            cellpos.x = prevCell.x + vector.x;
            cellpos.y = prevCell.y + vector.y;
        } while (WithinBounds(cellpos) && grid[GetArray(cellpos.x, cellpos.y)] == null && !CheckBricks(prevCell.x, prevCell.y, vector));

        // A wall at the stopping point turns next into (-1,-1), so no merge can happen across it.
        // For example, a block at x = 0 sliding right past empty x = 1 and 2 toward a block at x =
        // 3 gets farthest (2,y) and next (3,y).
        if (CheckBricks(prevCell.x, prevCell.y, vector))
        {
            cellpos.x = -1;
            cellpos.y = -1;
        }
        return new FarthestData(prevCell, cellpos);
    }

    /// <summary>
    /// マス内の位置情報が、盤面内であるかどうかを判定する。
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public bool WithinBounds(IntVector pos)
    {
        // Both coordinates must lie from 0 to size - 1.
        return (pos.x > -1 && pos.x < mapSizeX) && (pos.y > -1 && pos.y < mapSizeY);
    }

    /// <summary>
    /// 結果にスコアを出力させたブロック実装してみる（ステージ外対応）
    /// </summary>
    /// <param name="delNum"></param>
    public void RemoveCellContinue(int delNum)
    {
        // Removes up to delNum of the smallest plain Normal blocks (no attributes) at once, always
        // leaving at least one of them.
        List<SimCell> sortList = new List<SimCell>();
        for (var i = 0; i < (mapSizeX * mapSizeY); ++i)
        {
            // Blocks with any attribute, and every non-Normal block, are never removed here.
            if (grid[i] != null && grid[i].blockType == BlockType.Normal && grid[i].attrType1 == CellType1.None && grid[i].attrType2 == CellType2.None && grid[i].attrType3 == CellType3.None)
            {
                sortList.Add(grid[i]);
            }
        }

        //小さい順
        sortList.Sort((p1, p2) => p1.uid.CompareTo(p2.uid));

        //指定した数より少ないなら
        delNum = Mathf.Min(sortList.Count - 1, delNum); //最大削除数

        // The cap is Count - 1. For example, 5 plain blocks and delNum 10 remove 4, and an empty
        // list gives -1, so nothing is removed.
        for (var i = 0; i < delNum; ++i)
        {
            RemoveBomb(sortList[0].position);
            sortList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Empties the slot at once instead of marking it doomed, so the block is gone before the next
    /// MoveReset.
    /// </summary>
    public void RemoveBomb(IntVector position)
    {
        grid[GetArray(position.x, position.y)] = null;

        if (isReal)
            ActionSet.AddAction(ActionType.BOMB_REMOVE, 0, 0f, position, true);
    }

    /// <summary>
    /// Bomb item on one cell. Returns false for an empty cell or for Wood and Stone, otherwise
    /// applies the hit and returns true.
    /// </summary>
    public bool ItemBomb(int x, int y)
    {
        // The cell is read before MoveReset runs, so a block doomed last turn is still the cell
        // that gets hit.
        SimCell cell = grid[GetArray(x, y)];
        // Wood and Stone cannot be hit by the bomb.
        if (cell != null && cell.blockType != BlockType.Wood && cell.blockType != BlockType.Stone)
        {
            // Clears last turn's doomed blocks and this turn's score before the item acts.
            MoveReset();

            if (isReal)
                ActionSet.AddAction(ActionType.BOMB, 0, 0f, cell.position, true);

            // A leaf, vine or bush absorbs the whole hit: one level or the vine is stripped, and
            // the block survives.
            if (cell.isLeaf)
            {
                CheckLeaves(cell);

                missionClear = checkStageClear();

                return true;
            }
            else if (cell.isVine)
            {
                // Removing the vine lets the block move and merge again.
                cell.attrType2 = CellType2.None;
                if (isReal)
                    ActionSet.AddAction(ActionType.PARTICLE, (int)ParticleID.VINE_MERGE, 0f, cell.position, true);

                missionClear = checkStageClear();

                return true;
            }
            else if (cell.isBush)
            {
                // Takes one bush level, just like a merge next to the bush.
                CheckBush(cell);

                missionClear = checkStageClear();

                return true;
            }

            // A fruit block hit directly counts as a fruit clear before it is destroyed.
            if (cell.attrType1 == CellType1.Fruit)
            {
                fruitClearCount++;
                if (isReal)
                    ActionSet.AddAction(ActionType.CLEAR_FRUIT, fruitCount - fruitClearCount, 0f, cell.position, true);

                cell.attrType1 = CellType1.None;
            }

            // The block is removed at the next MoveReset. The floor under it takes one hit.
            cell.willbedestroy = true;
            CheckFloor(cell.position);

            //残りのタイル
            int left = GetArray(x - 1, y);
            // These indices are computed before any bounds check. For x = 0, left falls on the
            // previous row's last cell, which is why each use below is guarded.
            int right = GetArray(x + 1, y);
            int up = GetArray(x, y + 1);
            int down = GetArray(x, y - 1);

            //ブッシュの処理をしないとcheckStageClear してもクリアが満たされない
            if (x + 1 < mapSizeX && grid[right] != null)
            {
                // Neighbouring bushes and leaves lose one level, as they do beside a merge.
                CheckBush(grid[right]);
                CheckLeaves(grid[right]);
            }
            if (x - 1 > -1 && grid[left] != null)
            {
                CheckBush(grid[left]);
                CheckLeaves(grid[left]);
            }
            if (y + 1 < mapSizeY && grid[up] != null)
            {
                CheckBush(grid[up]);
                CheckLeaves(grid[up]);
            }
            if (y - 1 > -1 && grid[down] != null)
            {
                CheckBush(grid[down]);
                CheckLeaves(grid[down]);
            }

            // Any item can finish a mission, so the clear is rechecked here.
            missionClear = checkStageClear();

            //動けるマスがないんだったらマスを生成する
            bool canMove = tileMoveAvailable();
            // When no block can slide after the blast, creationLimit new blocks are spawned so the
            // board does not stall. The item does not add to moveCount.
            if (!canMove && !missionClear)
            {
                for (var i = 0; i < creationLimit; ++i)
                {
                    addRandomTile();
                }
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Floor bomb item: one floor hit at any position, whatever block stands there, then the clear
    /// is rechecked.
    /// </summary>
    public void ItemBombFloor(int x, int y)
    {
        IntVector position = new IntVector(x, y);
        MoveReset();

        if (isReal)
            ActionSet.AddAction(ActionType.BOMB, 0, 0f, position, true);

        // A position without a floor tile is left unchanged.
        CheckFloor(position);

        missionClear = checkStageClear();
    }

    /// <summary>
    /// Randomly swaps every movable slot's contents, gaps included, while Stone, bushes and vined
    /// blocks keep their places.
    /// </summary>
    public void ItemShuffle()
    {

        // Removes doomed blocks first, so they are never shuffled.
        MoveReset();

        //マスタイル情報をコピーし、
        List<SimCell> list = new List<SimCell>();
        // Every collected slot is emptied, and its block or a placeholder is added to the list.
        for (int i = 0; i < mapSizeX * mapSizeY; ++i)
        {
            // Fixed blocks stay in the grid and are left out of the shuffle.
            if ((grid[i] != null) && (grid[i].blockType == BlockType.Stone || grid[i].isBush || grid[i].isVine))
            {
                continue;
            }

            // The placeholder for a gap keeps that slot's position.
            if (grid[i] == null)
            {
                // Empty spots are kept as None placeholders so shuffling permutes positions over
                // both tiles and gaps. The index is decoded as GetArray lays it out.
                list.Add(new SimCell(BlockType.None, new IntVector(i % mapSizeX, i / mapSizeX)));
            }
            else
            {
                //大本の盤面も移動の前の値を使って移動演出を作ってくれという方が無理だった。
                //現在のマスを非表示にして、予定しているマスを上に移動させて落とすようにする
                if (isReal)
                    ActionSet.AddAction(ActionType.BLACKSMOKE, 0, 0f, grid[i].position, true);

                // The block keeps its own position vector for now; the shuffle below reassigns it.
                list.Add(grid[i]);
                // (-1,-1) marks every shuffled block as having no previous position.
                grid[i].previousPosition.x = -1;
                grid[i].previousPosition.y = -1;
            }

            // Runs for both gaps and blocks, clearing every collected slot before they are placed
            // again.
            grid[i] = null;
        }

        //挿げ替える(あるものからもう来るものに)
        int count = list.Count;
        // Fisher-Yates shuffle over the collected entries.
        while (count > 1)
        {
            // count-- takes the current top index as the exclusive bound and then lowers it, so n
            // can equal the slot being filled.
            int n = UnityEngine.Random.Range(0, count--);
            SimCell swap = list[count];
            list[count] = list[n];
            list[n] = swap;


            // The entries are swapped along with their positions, so each list index keeps the
            // position of the slot it came from while the occupants move. For example, if A sat at
            // (0,0) and B at (1,0), after a swap B holds (0,0) and A holds (1,0).
            IntVector temp = list[count].position;
            list[count].position = list[n].position;
            list[n].position = temp;
        }

        //再配置
        int total = list.Count;
        // Only real blocks go back in, and placeholders leave their slots empty.
        for (int i = 0; i < total; ++i)
        {
            // Each block is placed at the position the shuffle gave it.
            if (list[i].blockType != BlockType.None)
            {
                grid[GetArray(list[i].position.x, list[i].position.y)] = list[i];
            }
        }
    }

    /// <summary>
    /// クラシック終了判定に使用する
    /// </summary>
    /// <param name="blockNum"></param>
    /// <returns></returns>
    public bool ExistBlock(int blockNum)
    {
        // Matches any occupant with that uid, whatever its type and even if doomed.
        for (var i = 0; i < (mapSizeX * mapSizeY); ++i)
        {
            if (grid[i] != null && grid[i].uid == blockNum)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when every occupied slot holds that uid, including on an empty board.
    /// </summary>
    public bool OnlyExistBlock(int blockNum)
    {
        // Stays true until some occupant has a different uid.
        bool result = true;
        for (int i = 0; i < (mapSizeX * mapSizeY); ++i)
        {
            if (grid[i] != null)
            {
                if (grid[i].uid != blockNum)
                {
                    result = false;
                    break;
                }
                continue;
            }
        }

        return result;
    }

    /// <summary>
    /// Removes every occupant with that uid at once through RemoveBomb. Doomed blocks with that uid
    /// are removed too.
    /// </summary>
    public void DeleteBlock(int blockNum)
    {
        // Indexing the flat array directly visits each slot once.
        for (var i = 0; i < (mapSizeX * mapSizeY); ++i)
        {
            if (grid[i] != null && grid[i].uid == blockNum)
            {
                RemoveBomb(grid[i].position);
            }
        }
    }
}
