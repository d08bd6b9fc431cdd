/*
 * Runs a sliding-and-merging tile board. It creates the shared tile and effect pools once, lays
 * out the starting board from saved data or a full fresh fill, and on each swipe slides every
 * movable tile toward the swipe edge, merging equal tiles and adding merge and combo score.
 * m_Panel_Array is the grid that decides where tiles are, while m_Panel_List holds the spawned
 * tiles and is pruned against the grid in CheckIdle. After a swipe that moved something,
 * BlockCreateProcess and CheckIdle wait in WaitForMove until no grid tile is moving, then spawn
 * new tiles and evaluate missions, neighbour side effects, game over and stage clear.
 * workingEffectCount holds back clear and end decisions until the last mission fly effect finishes
 * and calls CheckCondition again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lean.Pool;

/// <summary>
/// Board positions are (x, y) with x from 0 to mapSizeX-1 and y from 0 to mapSizeY-1; UP raises y
/// and RIGHT raises x, as both the loops in MovePanel and the offsets in CheckBricks show.
/// </summary>
public class BlockCreate_Manager : MonoBehaviour, IInit
{
    /// <summary>
    /// Static, so the root made on the first play stays reachable from later instances whose Awake
    /// skips creation; every board tile spawned here is parented to it.
    /// </summary>
    public static Transform m_Root;
    /// <summary>
    /// Parent for combo text, particles and mission fly markers; created once in Awake and shared
    /// through this static field.
    /// </summary>
    public static Transform m_EffectRoot;
    public GameObject m_Panel_Prefab;
    /// <summary>
    /// These inspector pools are only templates: Awake instantiates copies of them on the first
    /// play and registers the copies in ObjectPooler, and every spawn in this class goes through
    /// ObjectPooler.Get.
    /// </summary>
    public LeanGameObjectPool m_Panel_Pooler;
    public LeanGameObjectPool m_SmokeBlack_Pooler;
    public LeanGameObjectPool m_BlockScore_Pooler;
    public LeanGameObjectPool m_CoinReward_Pooler;
    public LeanGameObjectPool m_ComboScore_Pooler;

    /// <summary>
    /// Prefabs for the pools built at runtime in Awake: effect_Prefab feeds CLEAR_MISSION, then
    /// fruit, tile, bush and leaf feed their mission pools in that order.
    /// </summary>
    public GameObject effect_Prefab;
    public GameObject fruit_Prefab;
    public GameObject tile_Prefab;
    public GameObject bush_Prefab;
    public GameObject leaf_Prefab;

    public RectTransform effectRoot;
    public RectTransform canvasRoot;
    public BGPanel_Manager m_BGPanel_Manager;
    public Touch_Manager m_Touch_Manager;
    /// <summary>
    /// Holds the board tiles spawned by this class; CheckIdle compares it with m_Panel_Array and
    /// despawns any entry that is no longer found in the grid.
    /// </summary>
    public List<Panel_Script> m_Panel_List = new List<Panel_Script>();
    /// <summary>
    /// Replaced in CreateFirstPanel by an array of mapSizeX by mapSizeY, so the 4 by 4 size holds
    /// only before Init runs; a null cell means an empty cell.
    /// </summary>
    public Panel_Script[,] m_Panel_Array = new Panel_Script[4, 4]; // 조각들이 저장되는 곳
    /// <summary>
    /// Cleared at the start of each MovePanel call and filled with one entry per merge cell;
    /// CheckIdle runs CheckSideEffect around each of them.
    /// </summary>
    public List<LastCombineData> m_CombineList = new List<LastCombineData>(); // Sound효과를 마지막싸인 합쳐진 것만 나오게 하면서 combine Data들을 합친다

    private bool isCreateEnd = true;                                        // 확률적으로 숫자가 만들어 지고, 내려 오는 시간이 있으므로 연타시에 방지
    public float moveTime = 0.07f;                                          // 보통 난이도는 -0.07, 1, 2, 3, 4단계 = -0.065, 6,7 단계 = -0.055
    public bool isItem2;                                                    // 아이템 사용에 의해 강제로 숫자 2를 만들기 위한 것
    public bool isItem4;                                                    // 아이템 사용에 의해 강제로 숫자 2를 만들기 위한 것

    [Header("PRASING")]
    public GameObject m_Prasing_Perfect;
    public GameObject m_Prasing_Fantastic;
    public GameObject m_Prasing_Amazing;
    public GameObject m_Prasing_Parent;

    // 강제 확률 테스트
    int testCount = 1;

    //Stage용
    public GameObject m_Prasing_BonusTime;
    public Transform comboPosition;
    public Transform comboRoot;
    public WarningEffect_Script m_WarningScript;
    /// <summary>
    /// Set in Init to 4 by 4, or to the stage's sizes in Stage mode; several methods read the same
    /// sources into locals of the same name instead.
    /// </summary>
    public int mapSizeX;
    public int mapSizeY;
    private int creatCount;
    /// <summary>
    /// Scratch list of empty cells encoded as x + y * mapSizeX, filled by CreatePanel and
    /// CheckGameOver with emptyCount as its length; the 64 slots fit boards of up to 64 cells, such
    /// as 8 by 8.
    /// </summary>
    private int[] emptySpcaePosList = new int[64];
    private int emptyCount;
    /// <summary>
    /// Per-swipe counters reset at the start of MovePanel; movePanelCount also counts merges, so it
    /// stays zero only when no tile slid or merged. CheckIdle and CheckCondition read them after
    /// the swipe.
    /// </summary>
    private int combinePanelCount;
    private int movePanelCount;
    /// <summary>
    /// Tiles per value index from returnArrayNum (0 for value 2 up to 11 for 4096) as seen at the
    /// end of the last CheckIdle; a count rising above this marks a newly made tile for value
    /// missions.
    /// </summary>
    private int[] lastBlockCount = new int[12];
    /// <summary>
    /// Number of mission fly-effect coroutines in progress; while it is above zero, mission UI
    /// writes are skipped and the clear and game-over outcomes in CheckCondition are held back.
    /// </summary>
    public int workingEffectCount;
    /// <summary>
    /// Set by CheckGameOver when no merge is possible and either no cell is empty or no tile can
    /// slide; CheckCondition and CreateFirstPanel turn it into a game over.
    /// </summary>
    public bool isStageCellFull;
    /// <summary>
    /// Reused scratch list in CheckIdle, first for tiles consumed by missions and then for tiles to
    /// despawn; it is cleared before each use.
    /// </summary>
    List<Panel_Script> clearPanel = new List<Panel_Script>(16);
    List<Panel_Script> clearPanels = new List<Panel_Script>();
    public int fruitCount;
    /// <summary>
    /// Highest tile value at the last check; in Stage mode a change in it rebuilds
    /// creationTableRandomizer.
    /// </summary>
    public int lastHighNumber;

    /// <summary>
    /// Weighted picker over the tile values 2 to 4096 that decides each new tile in Stage mode;
    /// built by UpdateCreationTable from creationTable.
    /// </summary>
    Weighted_Randomizer.IWeightedRandomizer<int> creationTableRandomizer;
    public CreationLevelTable creationTable;
    /// <summary>
    /// Consecutive swipes that produced at least one merge; any processed swipe without a merge
    /// resets it to zero.
    /// </summary>
    private int comboCount;

    /// <summary>
    /// Pools and roots are built only while MainSceneScript.playCount is zero; they are marked
    /// DontDestroyOnLoad and registered in ObjectPooler, so later loads of the scene reuse them
    /// instead of building them again.
    /// </summary>
    void Awake()
    {
        // 첫 플레이 때만 풀과 루트를 만들어 줌
        if (MainSceneScript.playCount == 0)
        {
            // The instantiated copy is the one kept and registered, so the pool lives on after
            // this scene unloads while the inspector template does not.
            LeanGameObjectPool _comboPooler = Instantiate(m_ComboScore_Pooler);
            DontDestroyOnLoad(_comboPooler.gameObject);
            ObjectPooler.Add(OBJECTPOOL.COMBO, _comboPooler);

            LeanGameObjectPool _scorePooler = Instantiate(m_BlockScore_Pooler);
            DontDestroyOnLoad(_scorePooler.gameObject);
            ObjectPooler.Add(OBJECTPOOL.SCORE, _scorePooler);

            LeanGameObjectPool _coinRewardPooler = Instantiate(m_CoinReward_Pooler);
            DontDestroyOnLoad(_coinRewardPooler.gameObject);
            ObjectPooler.Add(OBJECTPOOL.SCORE2, _coinRewardPooler);

            LeanGameObjectPool _smokeBlackPooler = Instantiate(m_SmokeBlack_Pooler);
            DontDestroyOnLoad(_smokeBlackPooler.gameObject);
            ObjectPooler.Add(OBJECTPOOL.BLACKSMOKE, _smokeBlackPooler);

            LeanGameObjectPool _blockPooler = Instantiate(m_Panel_Pooler);
            DontDestroyOnLoad(_blockPooler.gameObject);
            ObjectPooler.Add(OBJECTPOOL.CHARACTER, _blockPooler);

            // Mission pools are assembled in code: a named GameObject gets a LeanGameObjectPool,
            // Preload sets how many instances to create ahead and PreloadAll creates them at once,
            // 4 each for clear and fruit markers and 8 each for tile, bush and leaf markers.
            GameObject _poolObject = new GameObject("Pool_" + OBJECTPOOL.CLEAR_MISSION);
            LeanGameObjectPool _pooler = _poolObject.AddComponent<LeanGameObjectPool>();
            _pooler.Preload = 4;
            _pooler.Prefab = effect_Prefab;
            _pooler.PreloadAll();
            DontDestroyOnLoad(_poolObject);
            ObjectPooler.Add(OBJECTPOOL.CLEAR_MISSION, _pooler);

            _poolObject = new GameObject("Pool_" + OBJECTPOOL.FRUIT_MISSION);
            _pooler = _poolObject.AddComponent<LeanGameObjectPool>();
            _pooler.Preload = 4;
            _pooler.Prefab = fruit_Prefab;
            _pooler.PreloadAll();
            DontDestroyOnLoad(_poolObject);
            ObjectPooler.Add(OBJECTPOOL.FRUIT_MISSION, _pooler);

            _poolObject = new GameObject("Pool_" + OBJECTPOOL.TILE_MISSION);
            _pooler = _poolObject.AddComponent<LeanGameObjectPool>();
            _pooler.Preload = 8;
            _pooler.Prefab = tile_Prefab;
            _pooler.PreloadAll();
            DontDestroyOnLoad(_poolObject);
            ObjectPooler.Add(OBJECTPOOL.TILE_MISSION, _pooler);

            _poolObject = new GameObject("Pool_" + OBJECTPOOL.BUSH_MISSION);
            _pooler = _poolObject.AddComponent<LeanGameObjectPool>();
            _pooler.Preload = 8;
            _pooler.Prefab = bush_Prefab;
            _pooler.PreloadAll();
            DontDestroyOnLoad(_poolObject);
            ObjectPooler.Add(OBJECTPOOL.BUSH_MISSION, _pooler);

            _poolObject = new GameObject("Pool_" + OBJECTPOOL.LEAF_MISSION);
            _pooler = _poolObject.AddComponent<LeanGameObjectPool>();
            _pooler.Preload = 8;
            _pooler.Prefab = leaf_Prefab;
            _pooler.PreloadAll();
            DontDestroyOnLoad(_poolObject);
            ObjectPooler.Add(OBJECTPOOL.LEAF_MISSION, _pooler);

            //Effect_root
            GameObject Effect_root = new GameObject("Effect_root");
            DontDestroyOnLoad(Effect_root);
            m_EffectRoot = Effect_root.transform;
            m_EffectRoot.transform.position = Vector2.zero;

            //Panel_root
            GameObject Panel_root = new GameObject("Panel_root");
            DontDestroyOnLoad(Panel_root);
            m_Root = Panel_root.transform;
            m_Root.transform.position = Vector2.zero;
        }

    }


    /// <summary>
    /// Needs Awake to have built the pools and roots, and m_BGPanel_Manager.m_BG_List to hold a
    /// background cell for every board position, because CreateFirstPanel spawns tiles at those
    /// cells.
    /// </summary>
    public void Init()
    {
        mapSizeX = 4;
        mapSizeY = 4;

        if (MainSceneScript.mode == GameMode.Stage) {
            mapSizeX = Data_Manager.Instance.m_StageData.mapSizeX;
            mapSizeY = Data_Manager.Instance.m_StageData.mapSizeY;
        }

        // Scales the per-move time by board width against the 4-wide base: on a 5-wide board 0.07
        // / 4 * 5 gives 0.0875, and on a 4-wide board 0.07 stays 0.07.
        moveTime = moveTime / 4f * mapSizeX; // 4블록이 기본이 되는 시간인 moveTime으로 나눈 4블록기반 moveTime 이 된다
        // The board is built before the idle tile; for a continued game CreateFirstPanel may
        // already schedule the result window or declare game over.
        CreateFirstPanel();
        CreateIdleAnimPanel();
    }

    // 애니 블럭 만들기
    void CreateIdleAnimPanel()
    {
        int mapSizeX = 4;
        int mapSizeY = 4;
        int blockNum = 2;

        if (MainSceneScript.mode == GameMode.Stage) {
            mapSizeX = Data_Manager.Instance.m_StageData.mapSizeX;
            mapSizeY = Data_Manager.Instance.m_StageData.mapSizeY;
        }

        // 좌표는 넘어가므로 임의로 넣은 것이다.
        Vector3 pos = new Vector3(2500, 2500, 2500);

        // Spawns a tile far off the board and never adds it to m_Panel_List or m_Panel_Array, so
        // swipes, counts and game-over checks never see it; it only supplies the face transform
        // stored in Data_Manager.
        GameObject go = ObjectPooler.Get(OBJECTPOOL.CHARACTER).Spawn(
             m_Root.InverseTransformPoint(pos), Quaternion.identity, m_Root);

        Panel_Script ps = go.GetComponent<Panel_Script>();
        // 9999 is not a value returnArrayNum maps, so any count of it gets index -1 and is
        // skipped.
        ps.m_BlockNum = 9999;
        // Lift of a tile above its cell, 0.15 scaled down for taller boards: 4 rows give 0.15, 5
        // rows give 0.15 * 0.8 = 0.12, and 3 rows clamp 4/3 to 1 and keep 0.15. Every spawn site
        // adds the same lift to its position.
        ps.yOffset = 0.15f * Mathf.Clamp01(4f / mapSizeY);
        Data_Manager.Instance.m_IdleAnim_Transform = go.transform.Find("root/Image/Face").transform;

        // Started by name with the tile as argument; IdleAnimOn enables the tile's face animator
        // 0.2 seconds later.
        StartCoroutine("IdleAnimOn", ps);
    }

    IEnumerator IdleAnimOn(Panel_Script script)
    {
        yield return new WaitForSeconds(0.2f);
        script.AnimScript.m_FaceAnimator.enabled = true;
    }



    // 처음 한번만 판을 만들기 위해 실행되는 코드
    void CreateFirstPanel()
    {
        // blockNum tracks the largest value placed, starting at 2; it becomes lastHighNumber and,
        // in Stage mode, the row key for the creation table.
        int mapSizeX = 4;
        int mapSizeY = 4;
        int blockNum = 2;   // 가장 높은 숫자의 시작값

        if (MainSceneScript.mode == GameMode.Stage) {
            mapSizeX = Data_Manager.Instance.m_StageData.mapSizeX;
            mapSizeY = Data_Manager.Instance.m_StageData.mapSizeY;
        }

        // The grid is reallocated to the real board size, and every later index in this class
        // assumes these bounds.
        m_Panel_Array = new Panel_Script[mapSizeX,mapSizeY];

        // 게임을 이어서 한다면?
        if (Data_Manager.Instance.isContinueGame)
        {
            // Restores each saved tile at its saved cell; cells missing from the saved list stay
            // empty, and a saved position outside the current board makes the background lookup
            // throw.
            List<PANEL_DATA> panelDatas = Data_Manager.Instance.GameSceneData.m_PanelList;
            for (int i = 0; i < panelDatas.Count; i++)
            {
                int x = panelDatas[i].m_PosX;
                int y = panelDatas[i].m_PosY;
                Vector3 pos = m_BGPanel_Manager.m_BG_List[x, y].transform.position;
                // Same lift as yOffset below, so the tile spawns where it will rest.
                pos = new Vector3(pos.x, pos.y + 0.15f * Mathf.Clamp01(4f / mapSizeY), pos.z);

                GameObject go = ObjectPooler.Get(OBJECTPOOL.CHARACTER).Spawn(
                    m_Root.InverseTransformPoint(pos), Quaternion.identity, m_Root);

                // Saved values are stored doubled, so the value is halved before UpgradeBlock, the
                // same halving MissionClearEffect applies before calling UpgradeBlock on its
                // marker.
                Panel_Script ps = go.GetComponent<Panel_Script>();

                // 위치 정보 셋팅 
                ps.SetPos(x, y, DRAG_DIRECTION.NONE);

                // 기본 정보 셋팅
                ps.m_BlockNum = (int)(panelDatas[i].m_BlockNum * 0.5f);     // 2배 한 만큼 나누어 줌

                // Cell 타입 셋팅
                ps.cellType = panelDatas[i].blockType;
                ps.attrType1 = panelDatas[i].attrType1;
                ps.attrType2 = panelDatas[i].attrType2;
                ps.attrType3 = panelDatas[i].attrType3;
                ps.attrValue1 = panelDatas[i].attrValue1;

                // Cell Update
                ps.UpgradeBlock(false);

                ps.yOffset = 0.15f * Mathf.Clamp01(4f / mapSizeY);
                ps.OnSpawn();

                // Each tile enters both the list and the grid; it is then counted in
                // lastBlockCount so the first CheckIdle treats only increases over these counts as
                // newly made tiles.
                m_Panel_List.Add(ps);
                SetPanel_Array(x, y, ps);
                if (blockNum < ps.m_BlockNum)
                {
                    blockNum = ps.m_BlockNum;
                }

                int countIndex = returnArrayNum(ps.m_BlockNum);

                if (countIndex > -1) {
                   lastBlockCount[countIndex]++;
                }


            }
            // Largest restored value, never below the starting 2.
            this.lastHighNumber = blockNum;
        

            // With a pending result or leftover TempAddScore entries, no game-over check runs
            // here; GoToResult opens the result window 0.2 seconds later through Invoke.
            if (Data_Manager.Instance.isLoadGameResultOn || Data_Manager.Instance.TempAddScore.Count != 0)
            {
                // 조각생성 없이 바로 GameOver창을 말어 올린다.
                Invoke("GoToResult", 0.2f);            
            }
        

            else
            {
                // Otherwise the restored board is checked at once, so a saved board with no merge
                // and no slide left ends the game right after loading.
                CheckGameOver();
                if (isStageCellFull)
                {
                    Data_Manager.Instance.GameOver();
                }
            }
        }
        else
        {

            // 처음 NEW 게임시에 판 전체에 조각 만들기
            for (int i = 0; i < mapSizeX; i++)
            {
                // A new game fills every cell of the board: each tile is Normal with no
                // attributes, attrValue1 of -1 and m_BlockNum 1 before UpgradeBlock(false), and
                // each one adds 2 through PlusCellGetNum.
                for (int j = 0; j < mapSizeY; j++)
                {
                    {
                        Vector3 pos = m_BGPanel_Manager.m_BG_List[i, j].transform.position;
                        // Clamped like the other spawn sites, so the offset agrees with yOffset just
                        // below on every board height.
                        pos = new Vector3(pos.x, pos.y + 0.15f * Mathf.Clamp01(4f / mapSizeY), pos.z);
                        GameObject go1 = ObjectPooler.Get(OBJECTPOOL.CHARACTER).Spawn(
                             m_Root.InverseTransformPoint(pos), Quaternion.identity, m_Root);

                        Panel_Script ps1 = go1.GetComponent<Panel_Script>();
                        ps1.SetPos(i, j, DRAG_DIRECTION.NONE);                               // 위치 정보 셋팅 
                        ps1.m_BlockNum = 1;
                        ps1.cellType = BlockType.Normal;
                        ps1.attrType1 = CellType1.None;
                        ps1.attrType2 = CellType2.None;
                        ps1.attrType3 = CellType3.None;
                        ps1.attrValue1 = -1;
                        ps1.yOffset = 0.15f * Mathf.Clamp01(4f / mapSizeY);
                        ps1.UpgradeBlock(false);
                        ps1.OnSpawn();

                        Data_Manager.Instance.PlusCellGetNum(2);
                        
                        m_Panel_List.Add(ps1);
                        SetPanel_Array(i, j, ps1);
                        if (blockNum < ps1.m_BlockNum)
                        {
                            blockNum = ps1.m_BlockNum;
                        }
                        int countIndex = returnArrayNum(ps1.m_BlockNum);
                        if (countIndex > -1) {
                            lastBlockCount[countIndex]++;
                        }
                    }

                }
            }
            this.lastHighNumber = blockNum;
        }

        // Only Stage mode builds the weighted table: creationLimitTable[stageLevel] picks the
        // group id and blockNum, the highest value placed, picks the row within that group.
        if (MainSceneScript.mode == GameMode.Stage)
        {
            this.creationTableRandomizer = UpdateCreationTable(Data_Manager.Instance.m_StageData.creationLimitTable[Data_Manager.Instance.stageLevel],blockNum);
        }

    }

    /// <summary>
    /// Runs through Invoke 0.2 seconds after a continued game loads with a pending result.
    /// </summary>
    void GoToResult()
    {
        // 실제 TempAddScore리스트 자체를 비워준다. (+=) 누적 방식으로 더해지는 걸 방지한다.
        Data_Manager.Instance.TempAddScore.Clear();
        
        Data_Manager.Instance.m_Result_Window.SetActive(true);

    }

    // 빈 공간 찾기----
    void CreatePanel(DRAG_DIRECTION drag_Direction)
    {
        // 빈 공간을 찾아서 추가
        emptyCount = 0;
        int blockNum = 0;

        // Collects every empty cell; one of them is then picked uniformly at random for the new
        // tile.
        for (int i = 0; i < mapSizeX; i++)
        {
            for (int j = 0; j < mapSizeY; j++)
            {
                if (m_Panel_Array[i, j] != null)
                {
                    continue;
                }
                // Empty cells are encoded as i + j * mapSizeX. On a 4x4 board, cell (i=1, j=2)
                // becomes 1 + 2*4 = 9. Decoding gives 9 % 4 = 1 and 9 / 4 = 2, so the pair comes
                // back as (row 2, column 1) and is used swapped below.
                emptySpcaePosList[emptyCount] = i + j * mapSizeX;   // 빈 공간 좌표 저장
                emptyCount++;
            }
        }


        // With no empty cell left (a creation limit above 1 can fill the board) no tile is made,
        // since the first slot would hold a stale index left over from an earlier scan.
        if (emptyCount == 0)
        {
            isCreateEnd = true;
            return;
        }
        // Random.Range with int arguments excludes the upper bound, so any index from 0 to
        // emptyCount - 1 can be picked and none past the filled part.
        int selPosition = emptySpcaePosList[Random.Range(0, emptyCount)];           // 랜덤한 공간을 찾아
        int newPanelPosY = selPosition % mapSizeX;
        int newPanelPosX = selPosition / mapSizeX;
        Vector3 pos = m_BGPanel_Manager.m_BG_List[newPanelPosY, newPanelPosX].transform.position;           // 빈공간의 Position을 잡아
        pos = new Vector3(pos.x, pos.y + 0.15f * Mathf.Clamp01(4f / mapSizeY), pos.z);

        // 풀링을 활용하여 게임오브젝트 생성
        GameObject go = ObjectPooler.Get(OBJECTPOOL.CHARACTER).Spawn(
            m_Root.InverseTransformPoint(pos), Quaternion.identity, m_Root);
        
        Panel_Script ps = go.GetComponent<Panel_Script>();
        // 해당위치에 말을 만들고 보드에 추가해준다
        ps.SetPos(newPanelPosY, newPanelPosX, drag_Direction);                               // 위치 정보 셋팅 
        ps.cellType = BlockType.Normal;
        ps.yOffset = 0.15f * Mathf.Clamp01(4f / mapSizeY);

        // randomNum falls in 0 to 99; the percentage bands below turn it into a value, and it is
        // drawn even when Stage mode or an item decides the value instead.
        int randomNum = Random.Range(0, 100);

        // The branches form one else-if chain checked in this order, so Stage mode always uses the
        // creation table, and balanceTest and the item flags take effect only outside Stage.
        if (MainSceneScript.mode == GameMode.Stage)
        {
            // Table keys are powers of two from 2 to 4096 and are halved before UpgradeBlock, so a
            // drawn 2 sets m_BlockNum to 1, the same value the normal branches use for the
            // smallest tile.
            ps.m_BlockNum = this.creationTableRandomizer.NextWithReplacement() / 2;
            ps.UpgradeBlock(true);

        }else if (Data_Manager.Instance.balanceTest)
        {
            // The float draw is truncated to a whole number; 49 and above give 1 (about 51 of 100
            // draws) and 0 to 48 give 2.
            int rand = (int)Random.Range(0f, 100f);
            if (rand >= 49) {
                ps.m_BlockNum = 1;
                ps.UpgradeBlock(true);
            } else{
                ps.m_BlockNum = 2;
                ps.UpgradeBlock(true);
            }
        }

        else if (isItem2)          // 아이템 설명 메시지에서 11점이 넘으면 선택 가능
        {
            // Each item flag is cleared once used, so it forces only the next created tile.
            ps.m_BlockNum = 2;
            Data_Manager.Instance.BeatSoundAdd(2);
            isItem2 = false;
        }
        else if (isItem4)
        {
            ps.m_BlockNum = 2;
            ps.UpgradeBlock(true);
            isItem4 = false;
        }


        // 가장 높은 숫자에 따라 값을 랜덤하게 정한다.
        else if (Data_Manager.Instance.isExistHighNum256 == false && Data_Manager.Instance.isExistHighNum1024 == false)
        {
            // Neither high-number flag set: 0 to 79 gives 1 and 80 to 99 gives 2, an 80/20 split.
            if (randomNum >= 0 && randomNum < 80)
            {
                ps.m_BlockNum = 1;
                ps.UpgradeBlock(true);
            }
            else if (randomNum >= 80 && randomNum < 100)
            {
                ps.m_BlockNum = 2;        // 20 %
                ps.UpgradeBlock(true);
            }
        }

        else if (Data_Manager.Instance.isExistHighNum256 && Data_Manager.Instance.isExistHighNum1024 == false)
        {
            // Only the 256 flag set: 60, 35 and 5 percent for 1, 2 and 4; randomNum 96 gives 4.
            if (randomNum >= 0 && randomNum < 60)
            {
                ps.m_BlockNum = 1;
                ps.UpgradeBlock(true);
            }
            else if (randomNum >= 60 && randomNum < 95)
            {
                ps.m_BlockNum = 2;
                ps.UpgradeBlock(true);
            }
            else if (randomNum >= 95 && randomNum < 100)
            {
                ps.m_BlockNum = 4;
                ps.UpgradeBlock(true);
            }
        }
        else if (Data_Manager.Instance.isExistHighNum256 && Data_Manager.Instance.isExistHighNum1024)
        {
            // Both flags set: 60, 27, 10 and 3 percent for 1, 2, 4 and 8; randomNum 98 gives 8.
            if (randomNum >= 0 && randomNum < 60)
            {
                ps.m_BlockNum = 1;
                ps.UpgradeBlock(true);
            }
            else if (randomNum >= 60 && randomNum < 87)
            {
                ps.m_BlockNum = 2;
                ps.UpgradeBlock(true);
            }
            else if (randomNum >= 87 && randomNum < 97)
            {
                ps.m_BlockNum = 4;
                ps.UpgradeBlock(true);
            }
            else if (randomNum >= 97 && randomNum < 100)
            {
                ps.m_BlockNum = 8;
                ps.UpgradeBlock(true);
            }
        }

        // The tile joins the list and grid only after its value is set and SetStats and OnSpawn
        // have run, and isCreateEnd is raised again so the next swipe is accepted.
        ps.SetStats();

        ps.OnSpawn();

        m_Panel_List.Add(ps);
        SetPanel_Array(newPanelPosY, newPanelPosX, ps);
        isCreateEnd = true;
    }

    /// <summary>
    /// Picks the weights for group id at a board high value and builds a randomizer keyed 2, 4, up
    /// to 4096. Within the group it takes the row whose highNumber equals highNumber, else the row
    /// just before the first larger highNumber, the first row if that is the very first, or the
    /// last row if none is larger: with rows for 4, 16 and 64, highNumber 32 picks the 16 row, 2
    /// picks the 4 row and 128 the 64 row.
    /// </summary>
    Weighted_Randomizer.IWeightedRandomizer<int> UpdateCreationTable(int id,int highNumber) {
        int[] table = null;
        // The outer loop does not stop at a match, so if several groups share the id the last one
        // decides; if none matches, table stays null and the loop below throws.
        foreach (CreationLevelGroup group in this.creationTable.table) {
            if (group.id == id) {
                for (int i = 0; i < group.group.Count; i++) {
                    if (group.group[i].highNumber == highNumber) {
                        table = group.group[i].creationTable;
                        break;
                    } else if (group.group[i].highNumber > highNumber) {
                        if (i==0) {
                            table = group.group[i].creationTable;
                        } else {
                            table = group.group[i-1].creationTable;
                        }
                        break;
                    } else {
                        table = group.group[i].creationTable;
                    }
                }
            }
        }

        Weighted_Randomizer.IWeightedRandomizer<int> tableRandomizer = new Weighted_Randomizer.StaticWeightedRandomizer<int>();
        // Needs at least 12 weights: index i weights the value 2^(i+1), so table[0] weights 2 and
        // table[11] weights 4096.
        for (int i = 0; i < 12; i++) {
            tableRandomizer.Add((int)Mathf.Pow(2,i+1),table[i]);
        }

        return tableRandomizer;
    }

    // Stage용 - Prototype
    void CheckGameOver()
    {
        // Rebuilds emptyCount and the empty-cell list from scratch; panelCreatable records any
        // possible merge and panelMovePosHas any possible slide.
        emptyCount = 0;

        bool panelCreatable = false;
        bool panelMovePosHas = false;

        for (int i = 0; i < mapSizeX; i++)
        {
            for (int j = 0; j < mapSizeY; j++)
            {
                if (m_Panel_Array[i, j] != null) {

                    // A merge source must be a Normal tile without leaf or vine; its neighbour in
                    // a direction must hold the same m_BlockNum, be Normal or vine, carry no leaf,
                    // and have no brick on the shared edge.
                    if (m_Panel_Array[i, j].cellType == BlockType.Normal && !m_Panel_Array[i, j].isLeaf && !m_Panel_Array[i,j].isVine) {     // 돌은 무시하기 위해 다시 체크 
                      // 좌
                       if ((i - 1) >= 0 && m_Panel_Array[(i - 1), j] != null && !CheckBricks(i, j, DRAG_DIRECTION.LEFT)) {
                            if ((m_Panel_Array[i, j].m_BlockNum == m_Panel_Array[(i - 1), j].m_BlockNum) ) {
                                if (m_Panel_Array[(i - 1), j].cellType == BlockType.Normal || m_Panel_Array[(i - 1), j].isVine) {
                                    if (!m_Panel_Array[(i - 1), j].isLeaf) {
                                        panelCreatable = true;
                                    }
                                }
                            }
                        }

                        // 우
                        if ((i + 1) <= (mapSizeX - 1) && m_Panel_Array[(i + 1), j] != null && !CheckBricks(i, j, DRAG_DIRECTION.RIGHT)) {
                            if ((m_Panel_Array[i, j].m_BlockNum == m_Panel_Array[(i + 1), j].m_BlockNum) ) {
                                if (m_Panel_Array[(i + 1), j].cellType == BlockType.Normal || m_Panel_Array[(i + 1), j].isVine) {
                                    if (!m_Panel_Array[(i + 1), j].isLeaf) {
                                        panelCreatable = true;
                                    }
                                }
                            }
                        }

                        // 하
                        if ((j - 1) >= 0 && m_Panel_Array[i, (j - 1)] != null && !CheckBricks(i, j, DRAG_DIRECTION.DOWN)) {
                            if ((m_Panel_Array[i, j].m_BlockNum == m_Panel_Array[i, (j - 1)].m_BlockNum)  ) {

                                if (m_Panel_Array[i, (j - 1)].cellType == BlockType.Normal || m_Panel_Array[i, (j - 1)].isVine) {
                                    if (!m_Panel_Array[i, (j - 1)].isLeaf) {
                                        panelCreatable = true;
                                    }
                                }
                            }
                        }

                        // 상
                        if ((j + 1) <= (mapSizeY - 1) && m_Panel_Array[i, (j + 1)] != null && !CheckBricks(i, j, DRAG_DIRECTION.UP)) {
                            if ((m_Panel_Array[i, j].m_BlockNum == m_Panel_Array[i, (j + 1)].m_BlockNum)) {
                                if (m_Panel_Array[i, (j + 1)].cellType == BlockType.Normal || m_Panel_Array[i, (j + 1)].isVine) {
                                    if (!m_Panel_Array[i, (j + 1)].isLeaf) {
                                        panelCreatable = true;
                                    }
                                }
                            }
                        }
                            
                    }

                    // A slide needs a Normal or Wood tile without vine beside an empty cell with
                    // no brick on that edge; stone and bush tiles never count as able to slide.
                    if (m_Panel_Array[i, j].cellType == BlockType.Normal || m_Panel_Array[i,j].cellType == BlockType.Wood) {
                       if (!m_Panel_Array[i,j].isVine) {
                            // 좌
                            if ((i - 1) >= 0 && m_Panel_Array[(i - 1), j] == null && !CheckBricks(i, j, DRAG_DIRECTION.LEFT)) {
                                panelMovePosHas = true;
                            }

                            // 우
                            if ((i + 1) <= (mapSizeX - 1) && m_Panel_Array[(i + 1), j] == null && !CheckBricks(i, j, DRAG_DIRECTION.RIGHT)) {
                                panelMovePosHas = true;
                            }

                            // 하
                            if ((j - 1) >= 0 && m_Panel_Array[i, (j - 1)] == null && !CheckBricks(i, j, DRAG_DIRECTION.DOWN)) {
                                panelMovePosHas = true;
                            }

                            // 상
                            if ((j + 1) <= (mapSizeY-1) && m_Panel_Array[i, (j + 1)] == null && !CheckBricks(i, j, DRAG_DIRECTION.UP)) {
                                panelMovePosHas = true;
                            }
                       }
                    }

                } else {
                    emptySpcaePosList[emptyCount] = i + j * mapSizeX;
                    emptyCount++;
                }
            }
        }

        // One empty cell with no merge warns and one with a merge clears the warning; no empty
        // cell with a merge warns, no empty cell without a merge marks the board full and clears
        // it; two or more empty cells clear it.
        if (emptyCount == 1)  {
            if (panelCreatable == false)  {
                Data_Manager.Instance.isWarning = true;
                m_WarningScript.StartEffect();
            }else {
                Data_Manager.Instance.isWarning = false;
                m_WarningScript.ResetEffect();
            }

        }else if (emptyCount == 0) {

            if (panelCreatable == false)  {
                isStageCellFull = true;
                m_WarningScript.ResetEffect();
                Data_Manager.Instance.isWarning = false;
            }else {
                Data_Manager.Instance.isWarning = true;
                m_WarningScript.StartEffect();
            }

        }else if (emptyCount >= 2)  {
            Data_Manager.Instance.isWarning = false;
            m_WarningScript.ResetEffect();
        }

        // Even with empty cells the board counts as full when nothing can merge or slide, for
        // example when every empty cell is fenced by bricks or touches only stone, bush or vine
        // tiles.
        if (panelCreatable == false && panelMovePosHas == false )     {
            isStageCellFull = true;
        }

    }


    /// <summary>
    /// Applies one swipe. Tiles are processed starting from the row or column nearest the target
    /// edge, so tiles in front have already moved or merged when the ones behind are placed. For
    /// each tile, step 1 finds startCheck, the farthest cell it may reach before a brick, a stone
    /// or bush tile, or a vine tile (enterable only to merge), and step 2 walks back from there
    /// toward the tile and takes the first empty cell or mergeable equal tile.
    /// </summary>
    public void MovePanel(DRAG_DIRECTION drag_Direction)
    {
        // At or past the stage move limit, swipes are ignored before any state changes. A limit of
        // 0 means no limit, as in the move-over check.
        if (MainSceneScript.mode == GameMode.Stage && Data_Manager.Instance.m_StageData.moveLimitArray[Data_Manager.Instance.stageLevel] > 0 && (Data_Manager.Instance.m_StageData.moveLimitArray[Data_Manager.Instance.stageLevel] - Data_Manager.Instance.m_dragCount <= 0)) {
            return;
        }

        // 조각의 이동 또는 증가가 있을때는 움직이지 못하게 한다.
        for (int i = m_Panel_List.Count, j = 0; j < i; j++)
        {
            if (m_Panel_List[j].nowMoving)
                return;
        }

        // 생성 중이라도 움직이지 못하게 한다.
        if (!isCreateEnd)
            return;

        // sound 때문에 한번에 합쳐지는 것을 구분
        m_CombineList.Clear();
        // isMove and movePanelCount are raised together on every slide or merge; addScore sums
        // merge points so they are added once after every tile is handled.
        bool isMove = false;
        movePanelCount = 0;
        combinePanelCount = 0;
        int addScore = 0;

        switch (drag_Direction)
        {
            case DRAG_DIRECTION.UP:

                for (int i = 0; i < mapSizeX; i++)
                {
                    // Rows are walked from the second-highest down, since a tile already in the
                    // top row cannot move up; cannotMoveTile skips bush, stone and vine tiles,
                    // which never slide.
                    for (int j = mapSizeY - 2; j >= 0; j--)
                    {
                        if (m_Panel_Array[i, j] != null)
                        {
                            Panel_Script item = m_Panel_Array[i, j];

                            // 움직일 수 없는 조각은 넘어감
                            if (cannotMoveTile(item))
                                continue;

                            // 1. 이동방향 확인 밀리는 방향이 어딘지?
                            int startCheck = mapSizeY - 1; //맨 끝 값으로 초기화

                            // Scanning upward from the cell above the tile: a brick on the upper
                            // edge of cell k-1, or a stone or bush tile at k, stops at k-1; a vine
                            // tile at k stops at k when it holds the same value, else at k-1. With
                            // nothing in the way startCheck stays at the top row.
                            for (int k = j + 1; k < mapSizeY; k++)
                            {   // 벽돌
                                if (CheckBricks(i, k - 1, drag_Direction)) {
                                    startCheck = k - 1;
                                    break;
                                }
                                //바리케이드 
                                if (m_Panel_Array[i, k] != null) {
                                    if (m_Panel_Array[i,k].cellType == BlockType.Stone || m_Panel_Array[i,k].isBush) {
                                        startCheck = k - 1;
                                        break;
                                    }

                                    if (m_Panel_Array[i, k].attrType2 == CellType2.Vine) {
                                        if ((m_Panel_Array[i, k].m_BlockNum == item.m_BlockNum) && CheckCellType(m_Panel_Array[i,k].cellType, item.cellType)) {
                                            startCheck = k;
                                            break;
                                        } else {
                                            startCheck = k-1;
                                            break;
                                        }
                                    }
                                }
                            }

                            // 2. 이 이동 방향 끝에서부터 체크해 나감
                            for (int k = startCheck; k >= 0; k--)
                            {
                                // 3. 아래로 움직여야 할 경우 - yPos가 클 경우
                                if ((int)item.Pos.y < k)
                                {
                                    // 다음칸에 조각이 없다면
                                    if (m_Panel_Array[i, k] == null)
                                    {
                                        // Walking down from startCheck, the first empty cell met
                                        // is the farthest free one, so the tile jumps there in a
                                        // single move; the grid is updated before MovePanel on the
                                        // tile starts its animation.
                                        isMove = true;
                                        SetPanel_Array(i, k, item);
                                        SetPanel_Array(i, j, null);

                                        m_Panel_Array[i, k].WillBlockMove = true;
                                        m_Panel_Array[i, k].MovePanel(
                                            m_BGPanel_Manager.m_BG_List[i, k].transform.position,
                                            new Vector2(i, k), drag_Direction);

                                        movePanelCount++;

                                        // 지금 움직이고 있다. | 종료
                                        m_Touch_Manager.isBlockMoving = true;
                                        break;
                                    }
                                    else
                                    {
                                        // 만약 그게 멈추는 블럭 이라면 넘어간다.
                                        if (m_Panel_Array[i, k].cellType == BlockType.Stone || m_Panel_Array[i, k].isBush) {
                                            // A stone or bush tile at k is passed over so the
                                            // cells nearer the tile are tried next.
                                            continue;
                                        }


                                        // 다음칸에 조각이 있는 경우 - 같으면서 합쳐지지 않았다면
                                        if (m_Panel_Array[i, k].m_BlockNum == item.m_BlockNum && CheckCellType(m_Panel_Array[i, k].cellType ,item.cellType))
                                        {
                                            // 4. 찾은 사이사이에 System.Collections.Generic.List에 데이터가 존재하면 Skip
                                            bool isExist = false;

                                            // Cells strictly between the tile and k must all be
                                            // empty: with j = 0 and k = 3 the loop checks rows 1
                                            // and 2.
                                            for (int l = 1; l < Mathf.Abs(k - j); l++)
                                            {
                                                if (m_Panel_Array[i, j + l] != null)
                                                    isExist = true;
                                            }
                                            // 그 사이에 다른 블럭이 존재함
                                            if (!m_Panel_Array[i, k].isCombining && !isExist && item.cellType != BlockType.Wood && !item.isLeaf && ! m_Panel_Array[i,k].isLeaf)
                                            {

                                                // The target must not have merged already this
                                                // swipe, the moving tile must not be Wood, and
                                                // neither tile may carry a leaf; the moving tile
                                                // then takes the attribute that MergeCellType gives
                                                // for the pair.
                                                item.attrType1 = MergeCellType(m_Panel_Array[i, k].attrType1, item.attrType1);
                                                isMove = true; // 이동할 것이라고 완전히 확정
                                                Panel_Script deletePanel = m_Panel_Array[i, k];
                                                deletePanel.WillDelete = true; // 삭제될 예정
                                                deletePanel.isCombining = true;
                                                // Both tiles are flagged; since the target check
                                                // above reads isCombining, the tile now at k cannot
                                                // take in a second tile during this swipe.
                                                item.isCombining = true;

                                                SetPanel_Array(i, k, item);
                                                SetPanel_Array(i, j, null);

                                                // SetPanel_Array only changes the grid, so item.Pos
                                                // still holds the moving tile's old cell here;
                                                // MoveAndDeletePanel receives that position with the
                                                // tile to remove.
                                                Vector2 itemPos = new Vector2(item.Pos.x, item.Pos.y);

                                                // 이동 최종 확정
                                                m_Panel_Array[i, k].WillBlockMove = true;
                                                deletePanel.WillBlockMove = true;

                                                // combineScore is the value of the moving tile, now
                                                // at k. A normal merge scores double: 8 gives 16. A
                                                // Reverse merge scores (value / 4) * 2 with 2
                                                // treated as 4: 8 gives 4 and 2 gives 2. A Bomb
                                                // merge adds nothing.
                                                int combineScore = m_Panel_Array[i, k].m_BlockNum;
                                               
                                                if (m_Panel_Array[i, k].attrType1 == CellType1.Reverse) {
                                                    if (combineScore == 2) {
                                                        combineScore = 4;
                                                    }
                                                    addScore += ((combineScore / 4) * 2);
                                                } else if (m_Panel_Array[i, k].attrType1 != CellType1.Bomb) {
                                                    addScore += combineScore * 2;
                                                }

                                                m_Panel_Array[i, k].MoveAndDeletePanel(m_BGPanel_Manager.m_BG_List[i, k].transform.position
                                                    , new Vector2(i, k), deletePanel, itemPos, drag_Direction);

                                                // Recorded so CheckIdle can apply bush and leaf side
                                                // effects around this merge cell.
                                                m_CombineList.Add(new LastCombineData(i, k));

                                                movePanelCount++;
                                                combinePanelCount++;

                                                // 지금 움직이고 있다. | 종료
                                                m_Touch_Manager.isBlockMoving = true;

                                                break;
                                            }

                                         }
                                        // Reached when the tile at k could not take this one; the
                                        // tile's idle animation is reset and the scan moves one
                                        // cell nearer.
                                        m_Panel_Array[i, j].ResetIdleAnim();
                                    }


                                }
                                else // 이동하지 않는다면 빠져나간다.
                                {
                                    // Once k reaches the tile's own row no farther cell is left,
                                    // so the tile stays where it is.
                                    break;
                                }
                            }

                        }
                    }
                }
                break;

            // Mirror of UP along y: rows are walked from 1 upward, startCheck defaults to row 0,
            // bricks are read on the lower edge of cell k+1, and step 2 walks from startCheck up
            // toward the tile.
            case DRAG_DIRECTION.DOWN:

                for (int i = 0; i < mapSizeX; i++)
                {
                    for (int j = 1; j <= mapSizeY - 1; j++)
                    {
                        if (m_Panel_Array[i, j] != null)
                        {
                            Panel_Script item = m_Panel_Array[i, j];

                            // 움직일 수 없는 조각은 넘어감
                            if (cannotMoveTile(item))
                                continue;

                            // 1. 이동방향 확인 밀리는 방향이 어딘지?
                            int startCheck = 0; //맨 끝 값으로 초기화

                            for (int k = j - 1; k >= 0; k--) {
                                if (CheckBricks(i, k + 1, drag_Direction)) {
                                    startCheck = k + 1;
                                    break;
                                }

                                if (m_Panel_Array[i, k] != null) {
                                    if (m_Panel_Array[i,k].cellType == BlockType.Stone || m_Panel_Array[i,k].isBush) {
                                        startCheck = k + 1;
                                        break;
                                    }
                                    
                                    if (m_Panel_Array[i, k].attrType2 == CellType2.Vine) {
                                        if ((m_Panel_Array[i, k].m_BlockNum == item.m_BlockNum )&& CheckCellType(m_Panel_Array[i,k].cellType, item.cellType)) {
                                            startCheck = k;
                                            break;
                                        } else {
                                            startCheck = k+1;
                                            break;
                                        }
                                    }
                                }
                            }

                            // 2. 이 이동 방향 끝에서부터 체크해 나감
                            for (int k = startCheck; k < mapSizeY; k++)
                            {
                                // 3. 아래로 움직여야 할 경우 - yPos가 클 경우
                                if ((int)item.Pos.y > k)
                                {
                                    // 다음칸에 조각이 없다면
                                    if (m_Panel_Array[i, k] == null)
                                    {
                                        isMove = true;
                                        SetPanel_Array(i, k, item);
                                        SetPanel_Array(i, j, null);

                                        m_Panel_Array[i, k].WillBlockMove = true;
                                        m_Panel_Array[i, k].MovePanel(
                                        m_BGPanel_Manager.m_BG_List[i, k].transform.position,
                                        new Vector2(i, k), drag_Direction);

                                        movePanelCount++;

                                        // 지금 움직이고 있다. | 종료
                                        m_Touch_Manager.isBlockMoving = true;
                                        break;
                                    }
                                    else
                                    {
                                        // 만약 그게 멈추는 블럭 이라면 넘어간다.
                                        if (m_Panel_Array[i, k].cellType == BlockType.Stone || m_Panel_Array[i, k].isBush) {
                                            continue;
                                        }

                                        // 다음칸에 조각이 있는 경우 - 같으면서 합쳐지지 않았다면
                                        if (m_Panel_Array[i, k].m_BlockNum == item.m_BlockNum && CheckCellType(m_Panel_Array[i, k].cellType, item.cellType))
                                        {
                                            // 4. 찾은 사이사이에 System.Collections.Generic.List에 데이터가 존재하면 Skip
                                            bool isExist = false;

                                            // Between-cell check runs downward from j-1: j = 3 and
                                            // k = 0 checks rows 2 and 1.
                                            for (int l = 1; l < Mathf.Abs(k - j); l++)
                                            {
                                                if (m_Panel_Array[i, j - l] != null)
                                                    isExist = true;
                                            }
                                            // 그 사이에 다른 블럭이 존재함
                                            if (!m_Panel_Array[i, k].isCombining && !isExist && item.cellType != BlockType.Wood && !m_Panel_Array[i,k].isLeaf && !item.isLeaf)
                                            {
                                                item.attrType1 = MergeCellType(m_Panel_Array[i, k].attrType1 , item.attrType1);
                                                isMove = true; // 이동할 것이라고 완전히 확정
                                                Panel_Script deletePanel = m_Panel_Array[i, k];
                                                deletePanel.WillDelete = true; // 삭제될 예정
                                                deletePanel.isCombining = true;
                                                item.isCombining = true;

                                                SetPanel_Array(i, k, item);
                                                SetPanel_Array(i, j, null);

                                                Vector2 itemPos = new Vector2(item.Pos.x, item.Pos.y);

                                                // 이동 최종 확정
                                                m_Panel_Array[i, k].WillBlockMove = true;
                                                deletePanel.WillBlockMove = true;


                                                int combineScore = m_Panel_Array[i, k].m_BlockNum;

                                                if (m_Panel_Array[i, k].attrType1 == CellType1.Reverse) {
                                                    if (combineScore == 2) {
                                                        combineScore = 4;
                                                    }
                                                    addScore += ((combineScore / 4) * 2);
                                                } else if (m_Panel_Array[i, k].attrType1 != CellType1.Bomb) {
                                                    addScore += combineScore * 2;
                                                }

                                                m_Panel_Array[i, k].MoveAndDeletePanel(m_BGPanel_Manager.m_BG_List[i, k].transform.position
                                                   , new Vector2(i, k), deletePanel, itemPos, drag_Direction);

                                                m_CombineList.Add(new LastCombineData(i, k));

                                                movePanelCount++;
                                                combinePanelCount++;

                                                // 지금 움직이고 있다. | 종료
                                                m_Touch_Manager.isBlockMoving = true;

                                                break;
                                            }

                                        }
                                        m_Panel_Array[i, j].ResetIdleAnim();
                                    }

                                }
                            }
                        }
                    }
                }
                break;

            // Same steps along x toward column 0: each row is walked from column 1 rightward,
            // startCheck defaults to 0 and bricks are read on the left edge of cell k+1.
            case DRAG_DIRECTION.LEFT:
                for (int j = 0; j < mapSizeY; j++)
                {
                    for (int i = 1; i <= mapSizeX - 1; i++)
                    {
                        if (m_Panel_Array[i, j] != null)
                        {
                            Panel_Script item = m_Panel_Array[i, j];

                            // 움직일 수 없는 조각은 넘어감
                            if (cannotMoveTile(item))
                                continue;

                            // 1. 이동방향 확인 밀리는 방향이 어딘지?
                            int startCheck = 0; //맨 끝 값으로 초기화

                            for (int k = i - 1; k >= 0; k--)
                            {
                                if (CheckBricks(k + 1, j, drag_Direction))  {
                                    startCheck = k + 1;
                                    break;
                                }

                                if (m_Panel_Array[k, j] != null) {
                                    if (m_Panel_Array[k, j].cellType == BlockType.Stone || m_Panel_Array[k, j].isBush) {
                                        startCheck = k + 1;
                                        break;
                                    }

                                    if (m_Panel_Array[k, j].attrType2 == CellType2.Vine) {
                                        if ((m_Panel_Array[k, j].m_BlockNum == item.m_BlockNum) && CheckCellType(m_Panel_Array[k,j].cellType, item.cellType)) {
                                            startCheck = k;
                                            break;
                                        } else {
                                            startCheck = k+1;
                                            break;
                                        }
                                    }
                                }
                            }

                            // 2. 이 이동 방향 끝에서부터 체크해 나감
                            for (int k = startCheck; k < mapSizeX; k++)
                            {
                                // 3. 아래로 움직여야 할 경우 - yPos가 클 경우
                                if ((int)item.Pos.x > k)
                                {
                                    // 다음칸에 조각이 없다면
                                    if (m_Panel_Array[k, j] == null)
                                    {
                                        isMove = true;
                                        SetPanel_Array(k, j, item);
                                        SetPanel_Array(i, j, null);

                                        m_Panel_Array[k, j].WillBlockMove = true;
                                        m_Panel_Array[k, j].MovePanel(
                                            m_BGPanel_Manager.m_BG_List[k, j].transform.position,
                                            new Vector2(k, j), drag_Direction);

                                        movePanelCount++;

                                        // 지금 움직이고 있다. | 종료
                                        m_Touch_Manager.isBlockMoving = true;
                                        break;
                                    }
                                    else
                                    {
                                        // 만약 그게 멈추는 블럭 이라면 넘어간다.
                                        if (m_Panel_Array[k, j].cellType == BlockType.Stone || m_Panel_Array[k, j].isBush) {
                                            continue;
                                        }

                                        // 다음칸에 조각이 있는 경우 - 같으면서 합쳐지지 않았다면
                                        if (m_Panel_Array[k, j].m_BlockNum == item.m_BlockNum && CheckCellType(m_Panel_Array[k, j].cellType , item.cellType))
                                        {
                                            // 4. 찾은 사이사이에 System.Collections.Generic.List에 데이터가 존재하면 Skip
                                            bool isExist = false;

                                            for (int l = 1; l < Mathf.Abs(k - i); l++)
                                            {
                                                if (m_Panel_Array[i - l, j] != null)
                                                    isExist = true;
                                            }
                                            // 그 사이에 다른 블럭이 존재함
                                            if (!m_Panel_Array[k, j].isCombining && !isExist && item.cellType != BlockType.Wood && m_Panel_Array[k,j].isLeaf == false && !item.isLeaf)
                                            {
                                                item.attrType1 = MergeCellType(m_Panel_Array[k, j].attrType1, item.attrType1);
                                                isMove = true; // 이동할 것이라고 완전히 확정
                                                Panel_Script deletePanel = m_Panel_Array[k, j];
                                                deletePanel.WillDelete = true; // 삭제될 예정
                                                deletePanel.isCombining = true;
                                                item.isCombining = true;

                                                SetPanel_Array(k, j, item);
                                                SetPanel_Array(i, j, null);

                                                Vector2 itemPos = new Vector2(item.Pos.x, item.Pos.y);

                                                // 이동 최종 확정
                                                m_Panel_Array[k, j].WillBlockMove = true;
                                                deletePanel.WillBlockMove = true;

                                                int combineScore = m_Panel_Array[k, j].m_BlockNum;

                                                if (m_Panel_Array[k, j].attrType1 == CellType1.Reverse) {
                                                    if (combineScore == 2) {
                                                        combineScore = 4;
                                                    }
                                                    addScore += ((combineScore / 4) * 2);
                                                } else if (m_Panel_Array[k, j].attrType1 != CellType1.Bomb) {
                                                    addScore += combineScore * 2;
                                                }

                                                m_Panel_Array[k, j].MoveAndDeletePanel(m_BGPanel_Manager.m_BG_List[k, j].transform.position
                                                   , new Vector2(k, j), deletePanel, itemPos, drag_Direction);

                                                m_CombineList.Add(new LastCombineData(k, j));

                                                movePanelCount++;
                                                combinePanelCount++;

                                                // 지금 움직이고 있다. | 종료
                                                m_Touch_Manager.isBlockMoving = true;

                                                break;
                                            }

                                        }

                                        m_Panel_Array[i, j].ResetIdleAnim();
                                    }

                                }
                            }
                        }
                    }
                }
                break;

            // Same steps toward the last column: each row is walked from column mapSizeX-2
            // leftward, startCheck defaults to mapSizeX-1 and bricks are read on the right edge of
            // cell k-1.
            case DRAG_DIRECTION.RIGHT:
                for (int j = 0; j < mapSizeY; j++)
                {
                    for (int i = mapSizeX - 2; i >= 0; i--)
                    {
                        if (m_Panel_Array[i, j] != null)
                        {
                            Panel_Script item = m_Panel_Array[i, j];

                            // 움직일 수 없는 조각은 넘어감
                            if (cannotMoveTile(item))
                                continue;

                            // 1. 이동방향 확인 밀리는 방향이 어딘지?
                            int startCheck = mapSizeX-1; //맨 끝 값으로 초기화
                            for (int k = i + 1; k < mapSizeX ; k++)
                            {
                                if (CheckBricks(k - 1, j, drag_Direction)) {
                                    startCheck = k - 1;
                                    break;
                                }

                                if (m_Panel_Array[k, j] != null) {
                                    if (m_Panel_Array[k, j].cellType == BlockType.Stone || m_Panel_Array[k, j].isBush) {
                                        startCheck = k - 1;
                                        break;
                                    }
                                    if (m_Panel_Array[k, j].attrType2 == CellType2.Vine) {
                                        if ((m_Panel_Array[k, j].m_BlockNum == item.m_BlockNum) && CheckCellType(m_Panel_Array[k,j].cellType,item.cellType) ){
                                            startCheck = k;
                                            break;
                                        } else {
                                            startCheck = k-1;
                                            break;
                                        }
                                    }
                                }

                            }
                            // 2. 이 이동 방향 끝에서부터 체크해 나감
                            for (int k = startCheck; k >= 0; k--)
                            {
                                // 3. 아래로 움직여야 할 경우 - yPos가 클 경우
                                if ((int)item.Pos.x < k)
                                {
                                    // 다음칸에 조각이 없다면
                                    if (m_Panel_Array[k, j] == null)
                                    {
                                        isMove = true;
                                        SetPanel_Array(k, j, item);
                                        SetPanel_Array(i, j, null);

                                        m_Panel_Array[k, j].WillBlockMove = true;
                                        m_Panel_Array[k, j].MovePanel(
                                            m_BGPanel_Manager.m_BG_List[k, j].transform.position,
                                            new Vector2(k, j), drag_Direction);

                                        movePanelCount++;

                                        // 지금 움직이고 있다. | 종료
                                        m_Touch_Manager.isBlockMoving = true;
                                        break;
                                    }
                                    else
                                    {
                                        // 만약 그게 멈추는 블럭 이라면 넘어간다.
                                        if (m_Panel_Array[k, j].cellType == BlockType.Stone || m_Panel_Array[k, j].isBush) {
                                            continue;
                                        }

                                        // 다음칸에 조각이 있는 경우 - 같으면서 합쳐지지 않았다면
                                        if (m_Panel_Array[k, j].m_BlockNum == item.m_BlockNum && CheckCellType(m_Panel_Array[k, j].cellType , item.cellType))
                                        {
                                            // 4. 찾은 사이사이에 System.Collections.Generic.List에 데이터가 존재하면 Skip
                                            bool isExist = false;

                                            // Between-cell check runs rightward from i+1: i = 0
                                            // and k = 3 checks columns 1 and 2.
                                            for (int l = 1; l < Mathf.Abs(k - i); l++)
                                            {
                                                if (m_Panel_Array[i + l, j] != null)
                                                    isExist = true;
                                            }
                                            // 그 사이에 다른 블럭이 존재함
                                            if (!m_Panel_Array[k, j].isCombining && !isExist && item.cellType != BlockType.Wood && !m_Panel_Array[k,j].isLeaf && !item.isLeaf)
                                            {
                                                item.attrType1 = MergeCellType(m_Panel_Array[k, j].attrType1, item.attrType1);
                                                isMove = true; // 이동할 것이라고 완전히 확정
                                                Panel_Script deletePanel = m_Panel_Array[k, j];
                                                deletePanel.WillDelete = true; // 삭제될 예정
                                                deletePanel.isCombining = true;
                                                item.isCombining = true;

                                                SetPanel_Array(k, j, item);
                                                SetPanel_Array(i, j, null);

                                                Vector2 itemPos = new Vector2(item.Pos.x, item.Pos.y);

                                                // 이동 최종 확정
                                                m_Panel_Array[k, j].WillBlockMove = true;
                                                deletePanel.WillBlockMove = true;

                                                int combineScore = m_Panel_Array[k, j].m_BlockNum;

                                                if (m_Panel_Array[k, j].attrType1 == CellType1.Reverse) {
                                                    if (combineScore == 2) {
                                                        combineScore = 4;
                                                    }
                                                    addScore += ((combineScore / 4) * 2);
                                                } else if (m_Panel_Array[k, j].attrType1 != CellType1.Bomb) {
                                                    addScore += combineScore * 2;
                                                }

                                                m_Panel_Array[k, j].MoveAndDeletePanel(m_BGPanel_Manager.m_BG_List[k, j].transform.position
                                                   , new Vector2(k, j), deletePanel, itemPos, drag_Direction);

                                                m_CombineList.Add(new LastCombineData(k, j));

                                                movePanelCount++;
                                                combinePanelCount++;

                                                // 지금 움직이고 있다. | 종료
                                                m_Touch_Manager.isBlockMoving = true;

                                                break;

                                            }

                                        }

                                        m_Panel_Array[i, j].ResetIdleAnim();
                                    }

                                }
                            }
                        }
                    }
                }
                break;
        }

        // Only a swipe that moved or merged something starts BlockCreateProcess; otherwise every
        // tile plays CANNOT_MOVE and no new tile appears.
        if (movePanelCount != 0)
        {
            Data_Manager.Instance.Play_SFX(SFX.REAL_MOVE_SOUND);
            StartCoroutine(BlockCreateProcess(drag_Direction));
        }
        else if (movePanelCount == 0)
        {
            for (int i = 0; i < mapSizeX; i++)
            {
                for (int j = 0; j < mapSizeY; j++)
                {
                    if (m_Panel_Array[i, j] != null)
                    {
                        m_Panel_Array[i, j].SetAnimation(BLOCK_ANIMATION.CANNOT_MOVE);
                    }
                }
            }
        }
        // Merge points of the whole swipe are added as one sum.
        if (addScore > 0) {
            Data_Manager.Instance.AddScore(addScore);
        }

        // comboCount grows on each swipe with a merge and adds comboCount * 10 from the second
        // such swipe in a row, so the third gives 30. This component is moved to comboPosition,
        // and the pooled combo text gets the count followed by the PLAY_05 translation.
        if (combinePanelCount > 0) {
            comboCount++;
            if (comboCount > 1) {
                Data_Manager.Instance.AddScore(comboCount * 10);
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.COMBOBG,comboPosition.position, Quaternion.identity, m_EffectRoot, true);
                GameObject combo = ObjectPooler.Get(OBJECTPOOL.COMBO).Spawn(comboPosition.position, Quaternion.identity, m_EffectRoot);
                this.transform.position = comboPosition.position;
                combo.SendMessage("SetText", comboCount + Lean.Localization.LeanLocalization.GetTranslationText("PLAY_05"));
            }
        }else {
            comboCount = 0;
        }

        // Praise prefabs appear only at exactly 5, 10 and 15 swipes in a row, adding 100, 200 and
        // 300; longer runs get only the per-swipe bonus. They are instantiated, not pooled.
        if (comboCount >= 5 ) {
            GameObject praisePrefab = null;

            if (comboCount == 5) {
                praisePrefab = this.m_Prasing_Fantastic;
                Data_Manager.Instance.AddScore(100);
                GameObject.Instantiate(praisePrefab, m_Prasing_Parent.transform);
            }else if (comboCount == 10) {
                praisePrefab = this.m_Prasing_Perfect;
                Data_Manager.Instance.AddScore(200);
                GameObject.Instantiate(praisePrefab, m_Prasing_Parent.transform);
            }else if (comboCount == 15) {
                praisePrefab = this.m_Prasing_Amazing;
                Data_Manager.Instance.AddScore(300);
                GameObject.Instantiate(praisePrefab, m_Prasing_Parent.transform);
            }
            
	    }

     
        // m_dragCount counts only swipes that changed the board; the limit check at the top and
        // CheckCondition compare the stage move limit against it.
        if (isMove) {
            Data_Manager.Instance.m_dragCount++;
        }

        if (movePanelCount > 0)
        {
            // Both coroutines are stopped and restarted by name, because StopCoroutine with a
            // string stops only coroutines started with that same string; a pass still waiting
            // from the previous swipe is replaced by one for this swipe.
            StopCoroutine("CheckCollection");
            StopCoroutine("CheckIdle");
            StartCoroutine("CheckCollection");
            StartCoroutine("CheckIdle");
        }

    }

    /// <summary>
    /// Waits for every tile to settle, then spawns new tiles: one per swipe outside Stage,
    /// creationLimit per swipe in Stage, and none when a stage's creationLimit is 0. Each
    /// CreatePanel call raises isCreateEnd as it ends, so the flag is lowered only while this loop
    /// runs.
    /// </summary>
    public IEnumerator BlockCreateProcess(DRAG_DIRECTION drag_Direction) {
        yield return StartCoroutine(WaitForMove());
        if (MainSceneScript.mode != GameMode.Stage || Data_Manager.Instance.m_StageData.creationLimit != 0) {
            isCreateEnd = false;

            if (MainSceneScript.mode == GameMode.Stage){
                int creationLimit = Data_Manager.Instance.m_StageData.creationLimit;
                for (int i = 0; i < creationLimit; i++) {
                    CreatePanel(drag_Direction);
                }
            } else {
                CreatePanel(drag_Direction);
            }
        }
    }

    /// <summary>
    /// Visits each grid cell once and yields a frame at a time while the tile there reports
    /// nowMoving, re-reading the cell each frame because a merge can empty it; cells already passed
    /// are not checked again.
    /// </summary>
    IEnumerator WaitForMove()
    {
        for (int i = 0; i < mapSizeX; i++){
            for (int j = 0; j < mapSizeY; j++) {

                // 조각들이 자리에 도착했는지 확인
                if (m_Panel_Array[i, j] != null) {
                    while (m_Panel_Array[i, j] != null && m_Panel_Array[i, j].nowMoving) {
                        yield return 0;
                    }
                }
            }
        }
    }

    /// <summary>
    ///  해당하는 블럭이 있으면 True를 반환 없으면 False를 반환
    /// </summary>
    public bool CheckBricks(int x, int y, DRAG_DIRECTION direction) {

        // 좌표 2원화
        x *= 2; y *= 2;

        // Bricks live on a doubled grid where cells sit on even coordinates and the edges between
        // them on odd ones; the direction steps half a cell onto that edge. The doubled grid is 2
        // * mapSizeX - 1 wide, so on a 4 by 4 board cell (1, 2) with RIGHT reads x = 3, y = 4,
        // index 3 + 4 * 7 = 31. NONE reads the cell itself.
        switch (direction){
            case DRAG_DIRECTION.NONE:
                break;
            case DRAG_DIRECTION.LEFT:
                x--;
                break;
            case DRAG_DIRECTION.RIGHT:
                x++;
                break;
            case DRAG_DIRECTION.UP:
                y++;
                break;
            case DRAG_DIRECTION.DOWN:
                y--;
                break;
            default:
                break;
        }
        int _brickRowWidth = mapSizeX - 1 + mapSizeX;
        bool[] _bricks = Data_Manager.Instance.m_StageData.bricks;

        int _arrayPos = x + y * _brickRowWidth;
        // An index outside the bricks array counts as no brick.
        if (_arrayPos < _bricks.Length && _arrayPos > -1) {
            return _bricks[_arrayPos]; // 벽돌이 있는지 확인
        }else {
            return false;
        }

    }

    public void SetPanel_Array(int x, int y, Panel_Script p) {
        m_Panel_Array[x, y] = p;
    }


    #region Coroutines

    /// <summary>
    /// Classic mode only: once tiles settle it passes the current sound set index plus one and
    /// Data_Manager.Cell_Count to PlayerData, and shows the collection popup when a new entry comes
    /// back.
    /// </summary>
    IEnumerator CheckCollection(){
        if (MainSceneScript.mode == GameMode.Classic)
        {
            yield return StartCoroutine(WaitForMove());
            MusicCollectionData newCollection = PlayerData.instance.CollectionDataUpdate((int)Data_Manager.Instance.m_Current_Sound_Set + 1, 
                                                                                   Data_Manager.Instance.Cell_Count);

            // 새로운 컬렉션이 등록되었다면
            if (newCollection != null) {
                Data_Manager.Instance.m_CollectionGetPopup.SetItem(newCollection);
            }
        }
    }


    /// <summary>
    /// Gives the attribute of a merged tile: if either side is None the two are joined with bitwise
    /// OR; otherwise Bomb wins, two Reverse cancel to None, a single Reverse is kept, and any other
    /// pair, such as Fruit with Fruit, gives None.
    /// </summary>
    CellType1 MergeCellType(CellType1 cellType1 , CellType1 cellType2) {
        if (cellType1 == CellType1.None || cellType2 == CellType1.None) {
            return cellType1 | cellType2;
        }

        if (cellType1 == CellType1.Bomb || cellType2 == CellType1.Bomb) {
            return CellType1.Bomb;
        }

        if (cellType1 == CellType1.Reverse && cellType2 == CellType1.Reverse) {
            return CellType1.None;
        }
        
        if (cellType1 == CellType1.Reverse || cellType2 == CellType1.Reverse) {
            return CellType1.Reverse;
        }
            return  CellType1.None;

    }

    /// <summary>
    /// Accepts every pair, so in MovePanel only equal values and the flag checks decide whether
    /// tiles merge.
    /// </summary>
    bool CheckCellType(BlockType cellType1 , BlockType cellType2) {
            return true;
    }


    /// <summary>
    /// Finds the highest and second-highest values over m_Panel_List, both starting at 2, with the
    /// second strictly below the highest: values 2, 4, 8, 8 give 8 and 4. It then resets each grid
    /// tile's highlight flags, marks leaders and second leaders, marks merged tiles when at least
    /// two merges happened, sets the matching Data_Manager sound flags, runs CombineAnimation on
    /// every listed tile and returns the highest.
    /// </summary>
    int FindHighestNum(int combinePanelCount)
    {
        int blockSize = m_Panel_List.Count;
        int highest = 2;
        int SecondHighest = 2;

        for (int i = 0; i < blockSize; i++)
        {
            if (m_Panel_List[i].m_BlockNum > highest)
                highest = m_Panel_List[i].m_BlockNum;
        }

        for (int i = 0; i < blockSize; i++)
        {
            if (m_Panel_List[i].m_BlockNum > SecondHighest && m_Panel_List[i].m_BlockNum < highest)
                SecondHighest = m_Panel_List[i].m_BlockNum;
        }

        for (int i = 0; i < mapSizeX; i++) {
            for (int j = 0; j < mapSizeY; j++) {
                if (m_Panel_Array[i, j] != null) {

                    m_Panel_Array[i, j].isHighNum = false;
                    m_Panel_Array[i, j].isMultipleCombine = false;
                    m_Panel_Array[i, j].isSecondHighNum = false;

                    if (m_Panel_Array[i, j].m_BlockNum >= highest) {
                        m_Panel_Array[i, j].isHighNum = true;
                        Data_Manager.Instance.isLeaderSFX = true;
                    }else if (m_Panel_Array[i, j].m_BlockNum == SecondHighest) {
                        m_Panel_Array[i, j].isSecondHighNum = true;
                        Data_Manager.Instance.isSecondLeaderSFX = true;
                    }

                    if (combinePanelCount >= 2 && m_Panel_Array[i, j].isCombining) {
                        m_Panel_Array[i, j].isMultipleCombine = true;
                        Data_Manager.Instance.isMultipleSFX = true;
                    }
                }
            }
        }
        for (int i = 0; i < blockSize; i++) {
        //  Combine Animation
            m_Panel_List[i].CombineAnimation(true);
        }
        return highest;
    }

    /// <summary>
    /// Plays the leader sound for the values 2 to 4096; any other value plays nothing.
    /// </summary>
    void PlayLeaderSFX(int blockNum)
    {
        switch (blockNum)
        {
            case 2:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_2);
                break;
            case 4:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_4);
                break;
            case 8:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_8);
                break;
            case 16:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_16);
                break;
            case 32:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_32);
                break;
            case 64:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_64);
                break;
            case 128:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_128);
                break;
            case 256:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_256);
                break;
            case 512:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_512);
                break;
            case 1024:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_1024);
                break;
            case 2048:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_2048);
                break;
            case 4096:
                Data_Manager.Instance.Play_SFX(SFX.LEADER_4096);
                break;
        }
    }

    // 조각이 이동하지 못하는 상태를 확인하여 Idle 애니메이션을 적용시켜준다. | 뿐만 아니라, 최고 높은숫자 확인
    IEnumerator CheckIdle()
    {
        // Post-swipe pass once tiles have settled: highlights, missions, side effects, game-over
        // and clear checks, then despawning of tiles no longer in the grid and a refresh of the
        // high value.
        yield return StartCoroutine(WaitForMove());

        // 최고 높은 수 확인하여 갱신

        int currentHighNumber = FindHighestNum(combinePanelCount);

        // 하이스코어 갱신
        if (MainSceneScript.mode == GameMode.Classic)
        { 
            // Classic mode reports the current score to mission 0.
            Data_Manager.Instance.m_Mission_Manager.ReportMission(0, Data_Manager.Instance.m_Score);
        }

        // An empty list stops the pass here, before missions, game-over checks or pruning.
        if (m_Panel_List.Count == 0)
        {
            yield break;
        }

        // Counts tiles per value index for this pass; it becomes lastBlockCount further down.
        int[] blockCount = new int[12];

        int cnt = m_Panel_List.Count;
        
        clearPanel.Clear();

        for (int i = 0; i < cnt; i++)  {

            // Value counting, idle animation and value missions run in Classic mode and on Basic
            // stage maps; Flag maps only look for tiles standing on their target flag, and other
            // map types do nothing in this loop.
            if (MainSceneScript.mode == GameMode.Classic || Data_Manager.Instance.m_StageData.mapType == MapMissionType.Basic) {

                int countIndex = returnArrayNum(m_Panel_List[i].m_BlockNum);

                if (countIndex > -1) {
                    blockCount[countIndex]++;
                }

                // IDLE 애니메이션
                if (m_Panel_List[i].isBeatAnimation == false) {
                    m_Panel_List[i].SetAnimation(BLOCK_ANIMATION.IDLE);
                }


                // 미션 트리거
                if (countIndex > -1 &&  blockCount[countIndex] - lastBlockCount[countIndex] > 0) {
                    // A tile counts as new when the running count passes last pass's count: with
                    // one 8 before and two now, the second 8 in list order triggers. It goes to
                    // the first unfinished condition for its value, that condition's clearCount
                    // rises, it leaves blockCount so it is not carried into lastBlockCount, and it
                    // is queued in clearPanel for removal.
                    foreach (ConditionClearData cCData in Data_Manager.Instance.m_StageData.conditionClears) {
                        if (cCData.count - cCData.clearCount > 0) {
                            if (returnArrayNum(cCData.blockID) == countIndex) {
                                clearPanel.Add(m_Panel_List[i]);
                                cCData.clearCount++;
                                blockCount[countIndex]--;
                                StartCoroutine(MissionClearEffect(m_Panel_List[i]));
                                break;
                            }
                        }
                    }
                }

            } else if (Data_Manager.Instance.m_StageData.mapType == MapMissionType.Flag) {
                
                // Reads the background cell under the tile, where a targetFlag of -1 means no
                // flag. A match plays the effects, adds one to flagGroupComplete for that value
                // and removes the target so the cell cannot count again.
                BGPanel_Script flagPanel = m_BGPanel_Manager.m_BG_List[(int)m_Panel_List[i].Pos.x, (int)m_Panel_List[i].Pos.y];
                // Flag 미션
                if (flagPanel.targetFlag > -1 && flagPanel.targetFlag == m_Panel_List[i].m_BlockNum)
                {
                    StartCoroutine(MissionClearEffect(m_Panel_List[i]));

                    Data_Manager.Instance.flagGroupComplete[flagPanel.targetFlag] += 1;

                    Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.FLAG,
                        flagPanel.targetNum.transform.position,
                        Quaternion.identity,
                        m_EffectRoot,
                        false);

                    flagPanel.RemoveTarget();
                }
            }
        }

        int mapSizeX = Data_Manager.Instance.m_StageData.mapSizeX;
        int mapSizeY = Data_Manager.Instance.m_StageData.mapSizeY;

        // Each merge cell of this swipe hits bushes and leaves on its four neighbours.
        foreach (LastCombineData data in m_CombineList) {
            CheckSideEffect(data.x , data.y);
        }

        // Copied after the mission loop, so tiles consumed by missions are not counted as present
        // on the next pass.
        for (int i = 0; i < 12; i++) {
            lastBlockCount[i] = blockCount[i];
        }

        // 조각의 이동이 종료되고 , 합친놈들은 삭제한다.
        foreach (Panel_Script each in clearPanel)
        {
            // Mission tiles are removed only after their MissionClearEffect coroutines have read
            // their position and value, which happens before each coroutine's first yield.
            each.Remove();
        }

        // CheckGameOver runs first so isStageCellFull is current when CheckCondition decides on
        // game over.
        CheckGameOver();
        CheckCondition(blockCount);


        //Delete Object Pooling
        // 지워진 놈들 편법에 걸리지 않는 행위
        cnt = m_Panel_List.Count;
        clearPanel.Clear();
        // Any listed tile no longer found in m_Panel_Array, such as a tile whose cell a merge
        // handed to the moving tile, is despawned to the CHARACTER pool; tiles still in the grid
        // are snapped to their cell position plus yOffset.
        for (int i = 0; i < cnt; i++)
        {
            bool exist = false;

            // foreach over a two-dimensional array visits every cell, empty ones included,
            // comparing each with the listed tile.
            foreach (Panel_Script each in m_Panel_Array)
            {
                if (m_Panel_List[i] == each)
                {
                    Vector3 pos = m_BGPanel_Manager.
                        m_BG_List[(int)each.Pos.x, (int)each.Pos.y].transform.position;

                    pos = new Vector3(pos.x,
                                      pos.y + m_Panel_List[i].yOffset,
                                      pos.z);
                    m_Panel_List[i].transform.position = pos;

                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                clearPanel.Add(m_Panel_List[i]);
            }
        }

        // Removal happens after the scan, so the list is not changed while it is being indexed.
        foreach (Panel_Script each in clearPanel){
            m_Panel_List.Remove(each);
            ObjectPooler.Get(OBJECTPOOL.CHARACTER).Despawn(each.gameObject);
        }

        // A second call with 0 recomputes highlights on the pruned list and marks no tile as a
        // multiple merge.
        currentHighNumber = FindHighestNum(0);

        // In Stage mode a new high value picks a new creation row, so later tiles follow the
        // weights for that number.
        if (MainSceneScript.mode == GameMode.Stage)
        {
            if (currentHighNumber != this.lastHighNumber)
            {
                this.lastHighNumber = currentHighNumber;
                this.creationTableRandomizer = UpdateCreationTable(Data_Manager.Instance.m_StageData.creationLimitTable[Data_Manager.Instance.stageLevel], lastHighNumber);
            }
  
        }
        else
        {
            if (currentHighNumber != this.lastHighNumber)
            {
                this.lastHighNumber = currentHighNumber;
            }
        }
    }

    /// <summary>
    /// Each in-range neighbour of (x, y) holding a tile loses one bush stage and one leaf layer.
    /// The (bool) cast uses Unity's object test, which is false for null and for destroyed objects.
    /// </summary>
    public void CheckSideEffect(int x , int y) {
        if ((x+1) < mapSizeX && (bool)m_Panel_Array[x + 1, y ]){
            CheckBush(m_Panel_Array[x + 1 , y]);
            CheckLeaves(m_Panel_Array[x + 1, y]);
        }

        if ((x-1) > -1 && (bool)m_Panel_Array[x - 1, y]){
            CheckBush(m_Panel_Array[x - 1, y]);
            CheckLeaves(m_Panel_Array[x - 1, y]);
        }
        
        if ((y+1) < mapSizeY && (bool)m_Panel_Array[x , y + 1]){
            CheckBush(m_Panel_Array[x, y + 1]);
            CheckLeaves(m_Panel_Array[x, y + 1]);
        }

        if ((y-1) > -1 && (bool)m_Panel_Array[x , y - 1 ]) {
            CheckBush(m_Panel_Array[x, y - 1 ]);
            CheckLeaves(m_Panel_Array[x, y - 1 ]);
        }
    }


    /// <summary>
    /// Bush1 is the last stage: it plays the break effect, starts BushClearEffect on Bush maps and
    /// removes the tile. Bush2 to Bush4 drop one enum value per hit, which assumes the stages sit
    /// on consecutive values, as the Bush1 to Bush4 range checks elsewhere in this class also treat
    /// them.
    /// </summary>
    public void CheckBush(Panel_Script script){
        if (script == null) {
            return;
        }

        switch (script.cellType) {
            case BlockType.Bush1:        
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BREAKBUSH, script.thisTransform.position, Quaternion.identity, m_EffectRoot, true);
                //제거 이펙트 출력
                if (Data_Manager.Instance.m_StageData.mapType == MapMissionType.Bush) {
                    BushClearEffect((int)script.Pos.x, (int)script.Pos.y);
                }

                script.Remove();
                break;

            case BlockType.Bush2:
            case BlockType.Bush3:
            case BlockType.Bush4:
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BREAKBUSH, script.thisTransform.position, Quaternion.identity, m_EffectRoot, true);
                script.cellType -= 1;
                script.UpdateCellType();
                break;

            default:
            break;
        }
    }

    /// <summary>
    /// Leave1 clears the leaf to None; Leave2 to Leave4 drop one enum value per hit. The tile
    /// itself stays on the board in both cases.
    /// </summary>
    public void CheckLeaves(Panel_Script script) {
        if (script == null) {
            return;
        }

        switch (script.attrType3) {
            case CellType3.Leave1:
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BREAKLEAF, script.thisTransform.position, Quaternion.identity, m_EffectRoot, true);
                //제거 이펙트 출력
                script.attrType3 = CellType3.None;
                script.UpdateCellType();
                break;
            
            case CellType3.Leave2:
            case CellType3.Leave3:
            case CellType3.Leave4:
                Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BREAKLEAF, script.thisTransform.position, Quaternion.identity, m_EffectRoot, true);
                script.attrType3 -= 1;
                script.UpdateCellType();
                break;

            default:
            break;
        }

    }
    /// <summary>
    /// Evaluates stage progress and end states after each settled swipe and again when the last
    /// mission effect finishes. Outside Stage mode none of the stage checks run, but the final
    /// game-over test still applies. While workingEffectCount is above zero, a reached clear or
    /// time-bomb end only sets cannotMove and game over waits; the effect that brings the count to
    /// zero calls this again.
    /// </summary>
    private void CheckCondition( int[] blockCount) {
        if (Data_Manager.Instance.isGameOver) {
            return;
        }

        Data_Manager data = Data_Manager.Instance;

        // Constraint 셋팅 - Stage가 아닌 일반 게임에서는 데이터가 없으므로 셋팅 되지 않음
        if (MainSceneScript.mode == GameMode.Stage) {

            // 1. 드래그 횟수 
            //데이터 갱신
            if (data.m_StageData.moveLimitArray[Data_Manager.Instance.stageLevel] - data.m_dragCount <= 5)
            {
                // Five or fewer moves left switch the move box to its warn state, triggering only
                // when it is not already there; exactly five left also fires m_WarningMove5 at
                // that moment.
                if(!data.m_TopInfo_Stage.stageMissionInfo.moveBoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("warn"))
                {
                    Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.moveBoxAnimator.SetTrigger("warn");
                    if (data.m_StageData.moveLimitArray[Data_Manager.Instance.stageLevel] - (data.m_dragCount) == 5)
                    {
                        data.m_WarningMove5.SetTrigger("action");
                    }
                }
                 
            }
            else
            {
                if(!data.m_TopInfo_Stage.stageMissionInfo.moveBoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("normal"))
                {
                    Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.moveBoxAnimator.SetTrigger("normal");
                }
            }

            data.m_TopInfo_Stage.stageMissionInfo.UpdateMove(data.m_StageData.moveLimitArray[Data_Manager.Instance.stageLevel] - data.m_dragCount);

            // 2. TimeBomb 타입 체크
            int clearedMissionCount = 0;
            int missionCount = 0;
            bool isTimeBomb = false;
            Panel_Script timeBombCell = null;
            
            // Each call with movePanelCount above zero lowers every TimeBomb tile's counter by
            // one, never below 0. A tile reaching 0 ends the stage below, and if several do the
            // last one in the list gets the explosion effect; tiles still counting play the tick
            // sound.
            foreach (Panel_Script cell in m_Panel_List) {
                if (cell.attrType1 == CellType1.TimeBomb && movePanelCount > 0) {
                    cell.timeBombCount = Mathf.Max(cell.timeBombCount-1,0);
                    cell.UpdateTimeBomb();
                    if (cell.timeBombCount == 0) {
                        isTimeBomb = true;
                        timeBombCell = cell;
                    } else {
                        Data_Manager.Instance.Play_SFX(new SFXPlayData(SFX.TICK_TIMEBOMB, true));
                    }
                }
            }


            // 3. Mission 타입 체크
            bool isAllFlagClear = false;
            bool isGetAllFruit = false;
            bool isAllTileClear = false;
            bool isAllBush = false;
            
            

            // Only conditions with count above zero are missions; each is cleared once clearCount
            // reaches count, and the stage clears when all of them are.
            if (data.m_StageData.mapType == MapMissionType.Basic) {
                foreach (ConditionClearData cCData in data.m_StageData.conditionClears) {
                    if (cCData.count > 0) {
                        if (workingEffectCount == 0) {
                            data.m_TopInfo_Stage.stageMissionInfo.UpdateMission(missionCount, cCData.blockID, cCData.count, cCData.clearCount);
                        } 
                        missionCount++;
                        //clearCount는 Text.update처럼 update해줌
                        if (cCData.clearCount >= cCData.count) {
                            clearedMissionCount++;
                        }
                    }
                }
            } else if (data.m_StageData.mapType == MapMissionType.Flag) {
                // Only the first three flag groups in enumeration order are shown and tested;
                // isAllFlagClear starts true and is ANDed per group, so it holds when each of
                // those groups' complete count equals its target, and also when flagGroup is
                // empty.
                int missionIndex = 0;
                isAllFlagClear = true;
                foreach(KeyValuePair<int,int> flagMission in data.flagGroup) {
                    if (missionIndex < 3) {
                        if (workingEffectCount == 0) {
                            data.m_TopInfo_Stage.stageMissionInfo.UpdateMission(missionIndex,flagMission.Key,flagMission.Value,data.flagGroupComplete[flagMission.Key]);
                        }
                        isAllFlagClear = isAllFlagClear && (flagMission.Value == data.flagGroupComplete[flagMission.Key]);
                    }
                    missionIndex++;
                }
            }  else if (data.m_StageData.mapType == MapMissionType.Fruit) {
                // Fruit, Tile and Bush maps clear when the number of fruit tiles, background cells
                // with floor above 0, or bush tiles drops to 0.
                int fruitCount = 0;
                foreach (Panel_Script cell in Data_Manager.Instance.m_BlockCreate_Manager.m_Panel_List) {
                    if (cell.attrType1 == CellType1.Fruit) {
                        fruitCount++;
                    } 
                }
                isGetAllFruit = (fruitCount == 0);   
                if (workingEffectCount == 0) {
                    data.m_TopInfo_Stage.stageMissionInfo.UpdateMissionSingle(fruitCount);
                }
            } else if (data.m_StageData.mapType == MapMissionType.Tile) {
                int tileCount = 0;
                foreach (BGPanel_Script panel in Data_Manager.Instance.m_BGPanel_Manager.m_BG_List) {
                    if (panel.floor > 0) {
                        tileCount++;
                    }
                }
                isAllTileClear = (tileCount == 0);
				if (workingEffectCount == 0) {
                    data.m_TopInfo_Stage.stageMissionInfo.UpdateMissionSingle(tileCount);
                }
            } else if (data.m_StageData.mapType == MapMissionType.Bush) {
                int bushCount = 0;
                foreach (Panel_Script cell in Data_Manager.Instance.m_BlockCreate_Manager.m_Panel_List) {
                    if ((int)cell.cellType >= (int)BlockType.Bush1 && (int)cell.cellType <= (int)BlockType.Bush4) {
                        bushCount++;
                    } 
                }
                isAllBush = (bushCount == 0);
                if (workingEffectCount == 0) {
                    data.m_TopInfo_Stage.stageMissionInfo.UpdateMissionSingle(bushCount);
                }
            }
            
            
            // 스테이지 전체 클리어
            if (isAllBush || isAllTileClear || isGetAllFruit || isAllFlagClear || (missionCount > 0 && missionCount == clearedMissionCount) || data.m_StageData.clearScore <= data.m_Score && data.m_StageData.mapType == MapMissionType.Score) {
                // In the clear test above, && binds tighter than ||, so the score clause is
                // clearScore <= m_Score together with a Score map type; any one clause clears the
                // stage. With effects running the clear is postponed and moves are blocked through
                // cannotMove.
                if (workingEffectCount == 0) {
                    Data_Manager.Instance.isGameOver = true;
                    Data_Manager.Instance.GameOverMoveScoreAnim();
                    data.OpenResult();
                    return;
                }else {
                    Data_Manager.Instance.cannotMove = true;
                }
                
            }  

            // 4. 이동 횟수 체크
            if (data.m_StageData.moveLimitArray[Data_Manager.Instance.stageLevel] > 0 && workingEffectCount == 0 && data.m_StageData.moveLimitArray[Data_Manager.Instance.stageLevel] - data.m_dragCount <= 0){
                // A limit of 0 never runs out; otherwise zero or fewer remaining moves, with no
                // effect running, set the move-over end.
                data.m_isMoveOver = true;
            }

            if (isTimeBomb) {
                if (workingEffectCount == 0) {
                    Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.DYNAMITE,timeBombCell.thisTransform.position, Quaternion.identity, m_EffectRoot, true);
                    data.m_isTimeBombOver = true;
                }else {
                    Data_Manager.Instance.cannotMove = true;
                }               
            }
        }

        // 스테이지 게임오버
        if (data.m_isTimeBombOver || data.m_isMoveOver || isStageCellFull)        {
            // Any end flag, including isStageCellFull from CheckGameOver in either mode, calls
            // GameOver once no effect is running and clears the warning.
            if (workingEffectCount == 0)
            {
                data.GameOver();
                this.m_WarningScript.ResetEffect();
                data.isWarning = false;
            }
        }
    }

    /// <summary>
    /// Refreshes the mission counters the same way CheckCondition does, without any clear, move or
    /// game-over decision; each UI write is skipped while workingEffectCount is above zero.
    /// </summary>
    public void CheckConditionUpdate() {
        Data_Manager data = Data_Manager.Instance;

        int missionCount = 0;
        if (data.m_StageData.mapType == MapMissionType.Basic) {
            foreach (ConditionClearData cCData in data.m_StageData.conditionClears) {
                if (cCData.count > 0) {
                    if (workingEffectCount == 0) {
                        data.m_TopInfo_Stage.stageMissionInfo.UpdateMission(missionCount, cCData.blockID, cCData.count, cCData.clearCount);
                    } 
                    missionCount++;
                }
            }
        } else if (data.m_StageData.mapType == MapMissionType.Flag) {
            int missionIndex = 0;
            foreach(KeyValuePair<int,int> flagMission in data.flagGroup) {
                if (missionIndex < 3) {
                    if (workingEffectCount == 0) {
                        data.m_TopInfo_Stage.stageMissionInfo.UpdateMission(missionIndex,flagMission.Key,flagMission.Value,data.flagGroupComplete[flagMission.Key]);
                    }
                }
                missionIndex++;
            }
        } else if (data.m_StageData.mapType == MapMissionType.Fruit) {
            int fruitCount = 0;
            foreach (Panel_Script cell in Data_Manager.Instance.m_BlockCreate_Manager.m_Panel_List) {
                if (cell.attrType1 == CellType1.Fruit) {
                    fruitCount++;
                } 
            }
            if (workingEffectCount == 0) {
                data.m_TopInfo_Stage.stageMissionInfo.UpdateMissionSingle(fruitCount);
            }
        } else if (data.m_StageData.mapType == MapMissionType.Tile) {
            int tileCount = 0;
            foreach (BGPanel_Script panel in Data_Manager.Instance.m_BGPanel_Manager.m_BG_List) {
                if (panel.floor > 0) {
                    tileCount++;
                }
            }
            if (workingEffectCount == 0) {
                data.m_TopInfo_Stage.stageMissionInfo.UpdateMissionSingle(tileCount);
            }
        } else if (data.m_StageData.mapType == MapMissionType.Bush) {
            int bushCount = 0;
            foreach (Panel_Script cell in Data_Manager.Instance.m_BlockCreate_Manager.m_Panel_List) {
                if ((int)cell.cellType >= (int)BlockType.Bush1 && (int)cell.cellType <= (int)BlockType.Bush4) {
                    bushCount++;
                } 
            }
            if (workingEffectCount == 0) {
                data.m_TopInfo_Stage.stageMissionInfo.UpdateMissionSingle(bushCount);
            }
        }
        
    }

    

    /// <summary>
    /// Each of these starts BasicClearEffectCo with the fly-marker pool of its mission type.
    /// </summary>
    public void FruitClearEffect(int x, int y) {
        StartCoroutine(BasicClearEffectCo(x, y, OBJECTPOOL.FRUIT_MISSION));
    }

    public void TileClearEffect(int x, int y) {
        StartCoroutine(BasicClearEffectCo(x, y, OBJECTPOOL.TILE_MISSION));
    }

    public void BushClearEffect(int x, int y) {
        StartCoroutine(BasicClearEffectCo(x, y, OBJECTPOOL.BUSH_MISSION));
    }

    public void LeafClearEffect(int x, int y) {
        StartCoroutine(BasicClearEffectCo(x, y, OBJECTPOOL.LEAF_MISSION));
    }

    /// <summary>
    /// Flies a mission marker from cell (x, y) to the first mission slot. Each effect raises
    /// workingEffectCount first and waits 0.2 seconds for every other effect counted, so the third
    /// concurrent one waits 0.4 seconds, staggering the markers.
    /// </summary>
    public IEnumerator BasicClearEffectCo(int x , int y , OBJECTPOOL effectObjType) {
        Panel_Script script = m_Panel_Array[x, y];
        BGPanel_Script bgPanel = m_BGPanel_Manager.m_BG_List[x,y];
        workingEffectCount++;
        if (this.workingEffectCount > 1) {
            yield return new WaitForSeconds(0.2f * (this.workingEffectCount-1));
        }
        Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BONUSBG,bgPanel.transform.position , Quaternion.identity, m_EffectRoot, false);

        // When a tile is in the cell it waits two frames, then until the tile is disabled or its
        // root animator reaches the End state, so the marker leaves after the tile's own
        // animation.
        if (script) {
            yield return 0;
            yield return 0;
            yield return new WaitUntil(()=>!script.isActiveAndEnabled || script.rootAnimator.GetCurrentAnimatorStateInfo(0).IsName("End"));
        }

        Data_Manager.Instance.Play_SFX(SFX.MISSION_FLY);
        GameObject go = ObjectPooler.Get(effectObjType).Spawn(Vector2.zero, Quaternion.identity, m_EffectRoot);//item 데이터
        Transform effectTransform = go.GetComponent<Transform>();

        Vector3 pos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[x, y].transform.position;
        effectTransform.position = pos;

        // The UI slot position is carried into game-world space through viewport coordinates,
        // first of the UI camera and then of the game camera.
        Vector3 DesPositionUI = Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.GetMissionIndexPosition(0);
        Vector3 DesPosition = MainSceneScript.Instance.camUI.WorldToViewportPoint(DesPositionUI);
        DesPosition = MainSceneScript.Instance.camGame.ViewportToWorldPoint(DesPosition);
        effectTransform.localScale = Vector3.one * 1.5f;

        // The marker eases toward the target and shrinks from 1.5 toward 0.5 each frame until it
        // rises past 0.05 below the target's height; only y is tested, so a start already at or
        // above that height skips the flight.
        while (effectTransform.position.y <= DesPosition.y-0.05f) {
            effectTransform.position = ExpEase.Out(effectTransform.position, DesPosition, -6f);
            effectTransform.localScale = ExpEase.Out(effectTransform.localScale, Vector3.one * 0.5f, -6f);
            yield return 0;
        }
        Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.MISSIONBG,DesPositionUI , Quaternion.identity, m_EffectRoot, false);

        Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.ActionMissionAnimation(0);
        // The count drops only after the UI update and despawn, and the effect that brings it to
        // zero reruns CheckCondition with lastBlockCount to apply any clear or end that was held
        // back.
        CheckConditionUpdate();
		ObjectPooler.Get(effectObjType).Despawn(go);
        workingEffectCount--;
        if (workingEffectCount == 0) {
            CheckCondition(lastBlockCount);
        }
  
    }

    /// <summary>
    /// Starts MissionClearEffect after delay seconds and waits for it to finish.
    /// </summary>
    public IEnumerator MissionClearEffectDelay(Panel_Script script , float delay) {
        yield return new WaitForSeconds(delay);
        yield return StartCoroutine(MissionClearEffect(script));
    }
    //해당 비트에 해당하는 값을 가진 미션이 있다면 해당 '값'으로 갱신해줌
    public IEnumerator MissionClearEffect(Panel_Script script){
        // Position and value are read before the first yield, because CheckIdle removes the tile
        // right after starting this coroutine.
        Vector2 cellPos = script.Pos;
        int blockNum = script.m_BlockNum;
        workingEffectCount++;
         if (this.workingEffectCount > 1) {
            yield return new WaitForSeconds(0.2f * (this.workingEffectCount-1));
        }
        Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.BONUSBG,script.transform.position , Quaternion.identity, m_EffectRoot, false);

        yield return 0;
        yield return new WaitUntil(()=>!script.isActiveAndEnabled || script.rootAnimator.GetCurrentAnimatorStateInfo(0).IsName("End"));

        Data_Manager.Instance.Play_SFX(SFX.MISSION_FLY);
        GameObject go = ObjectPooler.Get(OBJECTPOOL.CLEAR_MISSION).Spawn((Vector3)Vector2.zero, Quaternion.identity, m_EffectRoot);//item 데이터
        Transform effectTransform = go.GetComponent<Transform>();
        // The CLEAR_MISSION marker is itself a tile: it gets the captured value halved and
        // UpgradeBlock(false), as saved tiles do in CreateFirstPanel, and the beat sound for the
        // marker's value is then removed.
        Panel_Script character = go.GetComponent<Panel_Script>();


        character.cellType = BlockType.Normal;
        character.m_BlockNum = blockNum / 2;
        character.UpgradeBlock(false);

        // Sound
        Data_Manager.Instance.BeatSoundRemove(character.m_BlockNum);

        Vector3 pos = Data_Manager.Instance.m_BGPanel_Manager.m_BG_List[(int)cellPos.x, (int)cellPos.y].transform.position;
        effectTransform.position = pos;
        
        // The target is the mission slot for this tile's value, so the marker flies to the
        // matching condition, shrinking toward 0.3 on the way.
        Vector3 DesPositionUI = Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.GetMissionPosition(blockNum);
        Vector3 DesPosition = MainSceneScript.Instance.camUI.WorldToViewportPoint(DesPositionUI);
        DesPosition = MainSceneScript.Instance.camGame.ViewportToWorldPoint(DesPosition);
        
        yield return 0;

        while (effectTransform.position.y <= DesPosition.y-0.05f) {
            effectTransform.position = ExpEase.Out(effectTransform.position, DesPosition, -6f);
            effectTransform.localScale = ExpEase.Out(effectTransform.localScale, Vector3.one * 0.3f, -6f);
            yield return 0;
        }
        Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.MISSIONBG,DesPositionUI , Quaternion.identity, m_EffectRoot, false);


        Data_Manager.Instance.m_TopInfo_Stage.stageMissionInfo.ActionMissionAnimation(blockNum);

        CheckConditionUpdate();
		ObjectPooler.Get(OBJECTPOOL.CLEAR_MISSION).Despawn(go);
        workingEffectCount--;
        if (workingEffectCount == 0) {
            CheckCondition(lastBlockCount);
        }
  
    }

	/// <summary>
	/// Sorts the caller's list in place and returns the second-to-last entry, duplicates included:
	/// 8, 2, 4 sorts to 2, 4, 8 and gives 4, while 8, 8 gives 8. A single entry is returned as is;
	/// an empty list throws on NumList[0].
	/// </summary>
	int FindSecondHighNum(List<int> NumList)
	{
		NumList.Sort();
		int secondHigh = 0;
		if (NumList.Count-2 < 0)
			secondHigh = NumList[0];
		else if (NumList.Count-2 >= 0)
			secondHigh = NumList[NumList.Count-2];

		return secondHigh;
	}

    /// <summary>
    /// True when any listed tile holds exactly this value.
    /// </summary>
    public bool ExistBlock(int blockNum) {

        int cnt = m_Panel_List.Count;

        for (int i = 0; i < cnt; i++)  {
            if (m_Panel_List[i].m_BlockNum == blockNum) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when no listed tile holds another value; an empty list also gives true.
    /// </summary>
    public bool OnlyExistBlock(int blockNum) {

        int cnt = m_Panel_List.Count;

        bool Exist = true;
        for (int i = 0; i < cnt; i++) {
            if (m_Panel_List[i].m_BlockNum != blockNum) {
                Exist = false;
                break;
            }
        }
        return Exist;
    }

    /// <summary>
    /// Static test used by MovePanel to skip tiles that never slide: bush stages by the Bush1 to
    /// Bush4 numeric range, Stone, and tiles with the Vine attribute. Wood and leaf tiles still
    /// slide; MovePanel's merge test keeps a moving Wood tile from merging and bars leaf tiles on
    /// either side.
    /// </summary>
    public static bool cannotMoveTile (Panel_Script script) {

        return (((int)script.cellType >= (int)BlockType.Bush1 && (int)script.cellType <= (int)BlockType.Bush4) || script.cellType == BlockType.Stone || script.attrType2 == CellType2.Vine);
    }

    /// <summary>
    /// Removes each listed tile with this value from the grid and the list and calls
    /// ItemDeleteBlock on it; i-- makes up for RemoveAt shifting the next tile into slot i, so
    /// neighbouring matches are not skipped.
    /// </summary>
    public void DeleteBlock(int blockNum) {

        for (int i = 0; i < m_Panel_List.Count; i++)
        {
            if (m_Panel_List[i].m_BlockNum == blockNum) {
                m_Panel_Array[(int)m_Panel_List[i].Pos.x, (int)m_Panel_List[i].Pos.y] = null;
                m_Panel_List[i].ItemDeleteBlock();
                m_Panel_List.RemoveAt(i);
                i--;
            }
        }
    }


    /// <summary>
    /// Maps a power of two from 2 to 4096 to the index log2(value) - 1, so 2 gives 0 and 4096 gives
    /// 11, matching the 12-slot count arrays; any other value, such as 1 or 9999, gives -1, which
    /// callers skip.
    /// </summary>
    public static int returnArrayNum(int blockNum) {
        int countIndex = -1;
        switch (blockNum)
            {
                case 2:
                    countIndex = 0;
                    break;
                case 4:
                    countIndex = 1;
                    break;
                case 8:
                    countIndex = 2;
                    break;
                case 16:
                    countIndex = 3;
                    break;
                case 32:
                    countIndex = 4;
                    break;
                case 64:
                    countIndex = 5;
                    break;
                case 128:
                    countIndex = 6;
                    break;
                case 256:
                    countIndex = 7;
                    break;
                case 512:
                    countIndex = 8;
                    break;
                case 1024:
                    countIndex = 9;
                    break;
                case 2048:
                    countIndex = 10;
                    break;
                case 4096:
                    countIndex = 11;
                    break;
            }
        return countIndex;
    }
    #endregion
}
