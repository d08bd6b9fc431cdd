/*
 * Drives a square grid stage editor. It builds cell and brick editor objects, loads stage JSON
 * files named by stage number from a working folder under StreamingAssets, and writes them back
 * with a numbered backup of the old file. The map counts as unsaved when the undo history pointer
 * in CellEditor.historyManager has moved since the last save, or when isMapSettingDirty has been
 * set by the UI listeners registered in Awake. Stage navigation, folder changes, Play, NewMap and
 * the test buttons all go through CheckSave first. CheckSave's popup reports the user's choice
 * through saveCallback, and the follow-up action runs only after that. Load and SetNewMap destroy
 * and rebuild cellList and brickList through OnNewMap; Save reads them back into a StageData.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using SFB;

public class MapEditor : MonoBehaviour
{
    internal static int curBrushNumber = 0;
    internal static CellType curBrushCellType = CellType.Normal;
    internal static bool isBrushTarget = false;
    /// <summary>
    /// Set by the mission toggles and by SetMissionMapType; Save writes this value into the stage.
    /// </summary>
    internal static MapMissionType curMapMissionType;

    public GameObject cellPrefab;
    public GameObject brickPrefab;
    public Transform root;
    public Transform root_bricks;
    public GameObject conditionRoot;
    /// <summary>
    /// Filled by OnNewMap. Load and SetNewMap destroy the objects and empty both lists, and Save
    /// serializes them.
    /// </summary>
    public List<CellEditor> cellList;
    public List<BrickEditor> brickList;

    public Toggle mapMissionType_flag;
    public Toggle mapMissionType_fruit;
    public Toggle mapMissionType_tile;
    public Toggle mapMissionType_bush;
    public Toggle mapMissionType_score;
    public Toggle mapMissionType_basic;

    public InputField moveLimit_easy;
    public InputField moveLimit_normal;
    public InputField moveLimit_hard;
    public InputField clearStar3;
    public InputField clearStar2;
    public InputField creationLimit;
    public InputField creationLimitTable_easy;
    public InputField creationLimitTable_normal;
    public InputField creationLimitTable_hard;
    public InputField clearScore;
    public InputField musicNumber;
    public InputField testStartStage;
    public InputField testEndStage;
    public InputField testRepeatCount;

    public Toggle itemLimit_Hammer;
    public Toggle itemLimit_Shuffle;
    public Toggle itemLimit_AddMove;
    public Toggle bonusBox;

    public InputField memo;
    public InputField tutorialName;

    public MapEditor_NewMap newMapPopup;
    public MapEditor_Reset resetPopup;

    public Button resetBtn;
    public Button saveBtn;
    public Button playBtn;

    public GameObject savePopup;

    public LoadPopup loadPopup;

    /// <summary>
    /// Assigned by CheckSave while the save popup is open. A value of 0 saves and continues, 1
    /// continues without saving, and 2 cancels; any other value does nothing.
    /// </summary>
    public System.Action<int> saveCallback;

    public Text textFilename;

    /// <summary>
    /// Save overwrites this with the current stage number before writing, so the name passed to
    /// SetNewMap never chooses the file name.
    /// </summary>
    private string mapName;
    /// <summary>
    /// Selects the grid side length through the switches in OnNewMap and Save; a value outside the
    /// listed sizes falls back to 4.
    /// </summary>
    private MAPSIZE mapSize;
    public bool isMapSettingDirty = false;
    /// <summary>
    /// Set to true by both Load and SetNewMap once a grid exists.
    /// </summary>
    public static bool mapReady = false;
    /// <summary>
    /// Holds the path Play passes to the game scene.
    /// </summary>
    public static string lastPlayFileName;

    /// <summary>
    /// Cell edits count as saved when the history pointer sits at the position SetSave recorded.
    /// For example, undoing back to that point makes the cells clean again, but any changed setting
    /// still keeps this true.
    /// </summary>
    bool isDirty
    {
        get
        {
            return CellEditor.historyManager.pointer != CellEditor.historyManager.savePointer || isMapSettingDirty;
        }
    }

    public void SetMapSettingDirty(bool dirty)
    {
        // Load raises noDirtyTime while it fills the fields, so the change listeners it triggers
        // don't mark the map modified.
        if (noDirtyTime)
            return;
        isMapSettingDirty = dirty;
    }

    /// <summary>
    /// Zero-based stage index; the file for index i is named i+1 plus ".json". The prev and next
    /// buttons keep it between 0 and 9999, and the typed field clamps it to that range.
    /// </summary>
    public int stageloaderIdx = 0;
    public InputField levelSelectField;
    public Button levelSelectPrev;
    public Button levelSelectNext;

    public Dropdown workingFolder;
    /// <summary>
    /// Full path of the folder that stage files are read from and written to. It is set only when a
    /// folder change completes.
    /// </summary>
    private string currWorkingFolder;
    private string currWorkingFolderName;
    private bool ignoreStageLoad = false;
    /// <summary>
    /// The dropdown index restored when the unsaved-changes prompt for a folder change is
    /// cancelled.
    /// </summary>
    private int prevWorkingFolderIdx = 0;

    public void OnBrushModeChange(bool isOn)
    {
        isBrushTarget = isOn;
    }

    public void OnValueChange(bool isOn)
    {
        if (isOn)
        {
        }
    }

    /// <summary>
    /// Registers all UI listeners. The stage field's text is set after its value listener is
    /// attached, so the listener reparses the restored number into the same index.
    /// </summary>
    void Awake()
    {
        UpdateLevelCreation();
        // Restores the last stage index stored by the navigation callbacks below.
        stageloaderIdx = PlayerPrefs.GetInt("LASTSTAGE", 0);

        cellList = new List<CellEditor>();
        brickList = new List<BrickEditor>();
        levelSelectField.contentType = InputField.ContentType.IntegerNumber;
        levelSelectField.onValueChanged.AddListener(delegate (string val)
        {
            int v = stageloaderIdx;
            // On a failed parse TryParse writes 0 into v, replacing the preset value. Empty text
            // therefore clamps to 1 and gives index 0.
            int.TryParse(val, out v);

            // Clamps the typed stage number to 1..10000 and stores it zero-based. For example, "0"
            // becomes index 0 and "12345" becomes index 9999.
            if (v <= 0) { v = 1; }
            else if (v > 10000) { v = 10000; }

            stageloaderIdx = v - 1;
        });
        // The hard move limit fills in the others: typing "15" gives easy 35 and normal 25. Text
        // that isn't a number counts as 0, giving 20 and 10.
        moveLimit_hard.onValueChanged.AddListener((string v) => {
            moveLimit_easy.text = (TryGetInt(v) + 20).ToString();
            moveLimit_normal.text = (TryGetInt(v) + 10).ToString();
        });
        levelSelectField.text = (stageloaderIdx + 1).ToString();
        // Loads the typed stage after the unsaved-changes prompt. On cancel, the field returns to
        // the stage that is actually open (curStageIdx).
        levelSelectField.onEndEdit.AddListener(delegate (string v)
        {
            OpenLoadStage(() =>
            {

                PlayerPrefs.SetInt("LASTSTAGE", stageloaderIdx);
            }, () =>
            {
                stageloaderIdx = curStageIdx;
                levelSelectField.text = (stageloaderIdx + 1).ToString();
            });
        });

        levelSelectPrev.onClick.AddListener(delegate ()
        {
            // Going back from the first stage wraps to index 9999, the last one the field allows.
            if (stageloaderIdx - 1 < 0)
            {
                stageloaderIdx = 9999;
            }
            else
            {
                stageloaderIdx--;
            }

            OpenLoadStage(() =>
            {

                PlayerPrefs.SetInt("LASTSTAGE", stageloaderIdx);
                levelSelectField.text = (stageloaderIdx + 1).ToString();
            }, () =>
            {
                stageloaderIdx = curStageIdx;
                levelSelectField.text = (stageloaderIdx + 1).ToString();
            });


        });
        levelSelectNext.onClick.AddListener(delegate ()
        {
            // Going forward from index 9999 wraps to index 0.
            if (stageloaderIdx + 1 > 9999)
            {
                stageloaderIdx = 0;
            }
            else
            {
                stageloaderIdx++;
            }

            OpenLoadStage(() =>
            {

                PlayerPrefs.SetInt("LASTSTAGE", stageloaderIdx);
                levelSelectField.text = (stageloaderIdx + 1).ToString();
            }, () =>
            {
                stageloaderIdx = curStageIdx;
                levelSelectField.text = (stageloaderIdx + 1).ToString();
            });
        });

        resetBtn.onClick.AddListener(ResetMap);
        saveBtn.onClick.AddListener(Save);
        playBtn.onClick.AddListener(Play);
        // The six mission toggles choose the mission type that Save writes.
        mapMissionType_basic.onValueChanged.AddListener((bool on) => { if (on) curMapMissionType = MapMissionType.Basic; });
        mapMissionType_flag.onValueChanged.AddListener((bool on) => { if (on) curMapMissionType = MapMissionType.Flag; });
        mapMissionType_fruit.onValueChanged.AddListener((bool on) => { if (on) curMapMissionType = MapMissionType.Fruit; });
        mapMissionType_tile.onValueChanged.AddListener((bool on) => { if (on) curMapMissionType = MapMissionType.Tile; });
        mapMissionType_bush.onValueChanged.AddListener((bool on) => { if (on) curMapMissionType = MapMissionType.Bush; });
        mapMissionType_score.onValueChanged.AddListener((bool on) => { if (on) curMapMissionType = MapMissionType.Score; });
        // A change to any map setting marks the map modified.
        foreach (InputField f in new[] { moveLimit_easy, moveLimit_normal, moveLimit_hard, clearStar3, clearStar2, creationLimit, creationLimitTable_easy, creationLimitTable_normal, creationLimitTable_hard, clearScore, musicNumber, memo, tutorialName })
            f.onValueChanged.AddListener((string v) => SetMapSettingDirty(true));
        foreach (Toggle t in new[] { mapMissionType_basic, mapMissionType_flag, mapMissionType_fruit, mapMissionType_tile, mapMissionType_bush, mapMissionType_score, itemLimit_Hammer, itemLimit_Shuffle, itemLimit_AddMove, bonusBox })
            t.onValueChanged.AddListener((bool on) => SetMapSettingDirty(true));
    }

    /// <summary>
    /// The folder listener is attached before CheckingWorkingFolder, so both the programmatic
    /// dropdown change and the explicit call there reach OnWorkingFolderChanged.
    /// </summary>
    private void Start()
    {
        workingFolder.onValueChanged.AddListener(OnWorkingFolderChanged);
        CheckingWorkingFolder();
    }

    public void OnWorkingFolderChanged(int v)
    {

        if (!ignoreStageLoad)
        {
            // Changing the folder goes through the unsaved-changes prompt and then loads the
            // current stage number from the new folder. The new path is set after the prompt's
            // save, so the edited map is saved into the folder it came from.
            OpenLoadStage(() =>
            {
                // CheckingWorkingFolder reads this key to reselect the folder on the next start.
                PlayerPrefs.SetString("WORKINGFOLODER", workingFolder.options[v].text);
                currWorkingFolder = Application.streamingAssetsPath + "/" + workingFolder.options[v].text;
                currWorkingFolderName = workingFolder.options[v].text;
                Debug.Log("working foloder : " + currWorkingFolder);
                prevWorkingFolderIdx = v;
            }, () =>
            {
                // Setting workingFolder.value below fires OnWorkingFolderChanged again. This flag
                // makes that reentrant call neither prompt nor load; the call itself clears the
                // flag.
                ignoreStageLoad = true;

                resetPopup.Close();
                workingFolder.value = prevWorkingFolderIdx;
                return;
            });
        }
        else
            ignoreStageLoad = false;
    }

    /// <summary>
    /// Lays out an n×n grid of cells in normalized anchors, with UI row 0 at the top. Bricks sit on
    /// a (2n-1)×(2n-1) index grid where cells take the even/even positions and bricks the positions
    /// between them. A brick's index is its row times (2n-1) plus its column.
    /// </summary>
    void OnNewMap()
    {
        int loopNum = 4;

        switch (mapSize)
        {
            case MAPSIZE.MAP_3x3:
                loopNum = 3;
                break;
            case MAPSIZE.MAP_4x4:
                loopNum = 4;
                break;
            case MAPSIZE.MAP_5x5:
                loopNum = 5;
                break;
            case MAPSIZE.MAP_6x6:
                loopNum = 6;
                break;
            case MAPSIZE.MAP_7x7:
                loopNum = 7;
                break;
            case MAPSIZE.MAP_8x8:
                loopNum = 8;
                break;
        }

        // Each cell spans 1/n of the parent in both directions; with n = 4 that is 0.25.
        float size = 1.0f / loopNum;
        float maxSize = 1.0f - size;

        for (int x = 0; x < loopNum; x++)
        {
            for (int y = 0; y < loopNum; y++)
            {
                // For n = 4, x = 1, y = 0 the anchors are (0.25, 0.75) to (0.5, 1.0), the second
                // cell of the top row.
                Vector2 firstPoint = new Vector2(size * x, 1f - (size * y) - size);
                Vector2 secondPoint = new Vector2(size + firstPoint.x, 1f - (size * y));

                GameObject cell = Instantiate(cellPrefab, root);
                cell.SetActive(true);
                cell.GetComponent<RectTransform>().anchorMin = firstPoint;
                cell.GetComponent<RectTransform>().anchorMax = secondPoint;
                CellEditor editor = cell.GetComponent<CellEditor>();
                editor.cellData.x = x;
                // Data y is flipped so that 0 is the bottom row while UI row 0 is drawn at the
                // top.
                editor.cellData.y = (loopNum - 1) - y;
                editor.tileData.x = x;
                editor.tileData.y = (loopNum - 1) - y;

                cellList.Add(editor);

                editor.UpdateCellType();
                editor.UpdateTileView();

                // Side length of the brick index grid: 2n-1, so 7 for a 4×4 map.
                int brickSize = (loopNum - 1) + loopNum;

                // A thin vertical brick on the right edge of every cell except the last column. It
                // is 10% of a cell wide and centered on the shared border.
                if (loopNum - 1 > x)
                {
                    GameObject brick = Instantiate(brickPrefab, root_bricks);
                    brick.SetActive(true);
                    float pointCenter = size + firstPoint.x;
                    float pointRight = pointCenter + size * 0.05f;
                    float pointLeft = pointCenter - size * 0.05f;

                    brick.GetComponent<RectTransform>().anchorMin = new Vector2(pointLeft, 1f - (size * y) - size);
                    brick.GetComponent<RectTransform>().anchorMax = new Vector2(pointRight, 1f - (size * y));

                    BrickEditor brickEditor = brick.GetComponent<BrickEditor>();
                    // For n = 4, x = 1, y = 0: row (3)·2 = 6, column 3, so index 6·7+3 = 45. That
                    // is the odd column between cell columns 2 and 6 of the data grid.
                    brickEditor.index = (((loopNum - 1) - y) * 2 * brickSize) + ((x * 2) +1);
                    brickEditor.x = x * 2 + 1;
                    brickEditor.y = ((loopNum - 1) - y) * 2;
                    brickList.Add(brickEditor);
                }

                // A thin horizontal brick under every cell except the bottom UI row, centered on
                // the border with the row below.
                if (loopNum - 1 > y)
                {
                    GameObject brick = Instantiate(brickPrefab, root_bricks);
                    brick.SetActive(true);
                    float pointCenter = 1f - (size * y) - size;
                    float pointDown = pointCenter - size * 0.05f;
                    float pointUp = pointCenter + size * 0.05f;

                    brick.GetComponent<RectTransform>().anchorMin = new Vector2(size * x, pointDown);
                    brick.GetComponent<RectTransform>().anchorMax = new Vector2(size + firstPoint.x, pointUp);

                    BrickEditor brickEditor = brick.GetComponent<BrickEditor>();
                    // For n = 4, x = 1, y = 0: row (3-1)·2+1 = 5 and column 2, so index 5·7+2 =
                    // 37. This lies between data rows 6 and 4.
                    brickEditor.index = ((((loopNum - 1) - (y + 1)) * 2 + 1) * brickSize) + (x * 2);
                    brickEditor.x = x * 2;
                    brickEditor.y = ((loopNum - 1) - (y + 1)) * 2 + 1;
                    brickList.Add(brickEditor);
                }
            }
        }
    }

    /// <summary>
    /// Lists the JSON files at the StreamingAssets root, not in the working folder. It sorts them
    /// with AlphanumComparatorFast and hands them to the load popup.
    /// </summary>
    public void OpenLoad()
    {
        CheckSave(delegate () {
            DirectoryInfo dir = new DirectoryInfo(Application.streamingAssetsPath);
            FileInfo[] info = dir.GetFiles("*.json");
            Array.Sort(info, new AlphanumComparatorFast());
            loadPopup.gameObject.SetActive(true);
            loadPopup.Open(info);
        });
    }

    /// <summary>
    /// Runs onComplete before building the path, so a folder change has already set
    /// currWorkingFolder. The dirty flag and history are cleared and curStageIdx is set even when
    /// the file is missing. In that case the grid already shown stays, and a later Save writes it
    /// under the new stage number.
    /// </summary>
    public void OpenLoadStage(System.Action onComplete, System.Action onCancel)
    {
        CheckSave(delegate() {
            onComplete();
            SetMapSettingDirty(false);
            CellEditor.historyManager.Clear();
            curStageIdx = stageloaderIdx;
            string path = currWorkingFolder + "/" + (stageloaderIdx + 1) + ".json";

            if (!File.Exists(path))
            {
                resetPopup.Open(false);
                return;
            }
            resetPopup.Close();

            Load(path);
        }, onCancel);
    }
    public void OpenFolder()
    {
        // Opens Windows Explorer on the working folder; see ShowExplorer.
        ShowExplorer(currWorkingFolder);
    }

    /// <summary>
    /// After the save prompt, passes the stage index, folder name and file path through static
    /// fields of MainSceneScript, then loads the "New_UI" scene.
    /// </summary>
    public void Play()
    {
        CheckSave(delegate () {

            int lastStage = PlayerPrefs.GetInt("ContinueStage", 0);
            string path = currWorkingFolder + "/" + (stageloaderIdx + 1) + ".json";
            MainSceneScript.mode = GameMode.Stage;
            MainSceneScript.stageNum = stageloaderIdx;
            MainSceneScript.workingFolder = workingFolder.options[workingFolder.value].text;
            lastPlayFileName = MainSceneScript.stageFilename = path;
            MainSceneScript.isDirectGame = true;
            SceneManager.LoadScene("New_UI");
        });
    }

    bool noDirtyTime = false;
    /// <summary>
    /// The stage number the open map belongs to and is saved under. It differs from stageloaderIdx
    /// while a navigation waits on the save prompt, and the cancel callbacks restore stageloaderIdx
    /// from it.
    /// </summary>
    int curStageIdx = 0;
    /// <summary>
    /// Rebuilds the grid from a file. SetNewMap first resets every field and recreates empty cells
    /// and bricks for the stored size, then the stored cells, bricks, tiles and settings are copied
    /// in by matching coordinates and indices.
    /// </summary>
    public void Load(string path)
    {
        // The flag is cleared before noDirtyTime is raised, because SetMapSettingDirty ignores
        // every call while noDirtyTime is true.
        SetMapSettingDirty(false);
        noDirtyTime = true;
        CellEditor.historyManager.Clear();

        foreach (CellEditor element in cellList)
        {
            Destroy(element.gameObject);
        }
        cellList.Clear();
        foreach (BrickEditor element in brickList)
        {
            Destroy(element.gameObject);
        }
        brickList.Clear();

        string loadData = File.ReadAllText(path);
        StageData stage = JsonUtility.FromJson<StageData>(loadData);
        SetNewMap(stage.mapName, (int)stage.mapSize);

        // Each stored cell updates the editor cell with the same x and y. Stored cells with no
        // matching coordinate are ignored.
        foreach (CellData celldata in stage.stages)
        {
            foreach (CellEditor cell in cellList)
            {
                if (cell.cellData.x == celldata.x && cell.cellData.y == celldata.y)
                {
                    cell.UpdateCell(celldata);
                }
            }
        }

        // Entry i of the stored array goes to the brick whose index is i. Entries at cell
        // positions or beyond the grid match no brick and are skipped.
        int brickLen = stage.bricks.Length;
        for (int i = 0; i < brickLen; i++)
        {
            foreach (BrickEditor brick in brickList)
            {
                if (brick.index == i)
                {
                    brick.isSelected = stage.bricks[i];
                    brick.UpdateColor();
                }
            }
        }

        // Tiles are matched against cellData coordinates, which OnNewMap gave the same values as
        // tileData.
        foreach (TileData tiledata in stage.tiles)
        {
            foreach (CellEditor cell in cellList)
            {
                if (cell.cellData.x == tiledata.x && cell.cellData.y == tiledata.y)
                {
                    cell.UpdateTile(tiledata);
                }
            }
        }

        ConditionClear[] conditions = conditionRoot.GetComponentsInChildren<ConditionClear>();
        // Always sets three rows, indexing conditions[0..2], so conditionRoot needs at least three
        // ConditionClear children. Rows beyond the stored conditions are reset to option 0 and an
        // empty count.
        for (int i = 0; i < 3; i++)
        {
            if (i < stage.conditionClears.Length)
            {
                // The dropdown option is found by its text matching the block ID's string;
                // FindIndex gives -1 when no option matches.
                int idx = conditions[i].dropdown.options.FindIndex((Dropdown.OptionData o) => { return o.text == stage.conditionClears[i].blockID.ToString(); });
                conditions[i].dropdown.value = idx;
                // A count of 0 is shown as an empty field, and Save reads an empty field back as
                // 0.
                conditions[i].count.text = stage.conditionClears[i].count == 0 ? null : stage.conditionClears[i].count.ToString();
            }
            else
            {
                conditions[i].dropdown.value = 0;
                conditions[i].count.text = null;
            }
        }
        SetMissionMapType(stage.mapType);

        // Array order is hard 0, normal 1, easy 2. Hard is set first because its listener
        // overwrites easy and normal, which the next lines replace with the stored values.
        moveLimit_hard.text = stage.moveLimitArray[0] == 0 ? null : stage.moveLimitArray[0].ToString();
        moveLimit_easy.text = stage.moveLimitArray[2] == 0 ? null : stage.moveLimitArray[2].ToString();
        moveLimit_normal.text = stage.moveLimitArray[1] == 0 ? null : stage.moveLimitArray[1].ToString();
        clearStar3.text = stage.clearStar3 == 0 ? null : stage.clearStar3.ToString();
        clearStar2.text = stage.clearStar2 == 0 ? null : stage.clearStar2.ToString();
        clearScore.text = stage.clearScore == 0 ? null : stage.clearScore.ToString();
        // A creation limit of 1 is shown empty; Save turns an empty field back into 1.
        creationLimit.text = stage.creationLimit == 1 ? null : stage.creationLimit.ToString();
        // A missing or short table is replaced with zeros, which the lines below display as the
        // defaults.
        if (stage.creationLimitTable == null || stage.creationLimitTable.Length < 3)
        {
            stage.creationLimitTable = new int[3];

        }

        // A zero entry shows the default 3 for easy, 2 for normal and 1 for hard. Save then writes
        // those numbers, so a table of [0,0,0] becomes [1,2,3] on the next save.
        creationLimitTable_easy.text = stage.creationLimitTable[2] == 0? "3" : stage.creationLimitTable[2].ToString();
        creationLimitTable_normal.text = stage.creationLimitTable[1] == 0? "2" : stage.creationLimitTable[1].ToString();
        creationLimitTable_hard.text = stage.creationLimitTable[0] == 0? "1" : stage.creationLimitTable[0].ToString();
        musicNumber.text = stage.musicNumber == 0 ? null : stage.musicNumber.ToString();

        itemLimit_Hammer.isOn = stage.itemLimit_Hammer;
        itemLimit_Shuffle.isOn = stage.itemLimit_Shuffle;
        itemLimit_AddMove.isOn = stage.itemLimit_AddMove;
        bonusBox.isOn = stage.bonusBox;

        memo.text = string.IsNullOrEmpty(stage.memo) ? null : stage.memo;
        tutorialName.text = string.IsNullOrEmpty(stage.tutorialPrefabName) ? null : stage.tutorialPrefabName;
        mapReady = true;
        noDirtyTime = false;
    }
    public void ResetMap()
    {
        // The reset popup is opened with true here, and with false from OpenLoadStage when the
        // stage file is missing.
        resetPopup.Open(true);
    }
    public void Save()
    {
        int loopNum = 4;
        switch (mapSize)
        {
            case MAPSIZE.MAP_3x3:
                loopNum = 3;
                break;
            case MAPSIZE.MAP_4x4:
                loopNum = 4;
                break;
            case MAPSIZE.MAP_5x5:
                loopNum = 5;
                break;
            case MAPSIZE.MAP_6x6:
                loopNum = 6;
                break;
            case MAPSIZE.MAP_7x7:
                loopNum = 7;
                break;
            case MAPSIZE.MAP_8x8:
                loopNum = 8;
                break;
        }

        // The file name always comes from the open stage number, e.g. curStageIdx 4 writes
        // "5.json".
        mapName = ((curStageIdx + 1)).ToString();

        // The existing file is first copied to a backup, e.g. with backup_5_1 and backup_5_3
        // present the copy is named backup_5_4.
        if (File.Exists(currWorkingFolder + "/" + mapName + ".json"))
        {
            string backupMapName = "backup_" + mapName + "_" + FindBackupNumber(mapName);

            File.Copy(currWorkingFolder + "/" + mapName + ".json", currWorkingFolder + "/" + backupMapName + ".json");
        }
        ConditionClear[] conditions = conditionRoot.GetComponentsInChildren<ConditionClear>();


        StageData stage = new StageData();
        stage.stages = cellList.Select(temp => temp.cellData).ToArray();
        stage.tiles = cellList.Select(temp => temp.tileData).ToArray();
        // Condition rows are stored in hierarchy order using each row's GetClearData.
        stage.conditionClears = conditions.Select(temp => temp.GetClearData).ToArray();

        // The array covers the whole (2n-1)² index grid including cell positions, which stay
        // false. For n = 3 that is 25 entries for 12 bricks.
        int bricksizeX = (loopNum - 1) + loopNum;
        stage.bricks = new bool[bricksizeX * bricksizeX];
        brickList.Sort((BrickEditor a, BrickEditor b) => { return a.index.CompareTo(b.index); });
        for (int i = 0; i < bricksizeX * bricksizeX; ++i)
        {
            BrickEditor brickData = brickList.Find((BrickEditor p) => { return p.index == i; });
            if (brickData != null)
            {
                 stage.bricks[i] = brickData.isSelected;
            }
            else
            {
                stage.bricks[i] = false;
            }
        }



        stage.mapSize = mapSize;
        stage.mapName = mapName;
        stage.mapType = curMapMissionType;
        stage.moveLimitArray = new int[3];
        // Empty fields are stored as 0. int.Parse throws on text that isn't an integer, which
        // stops Save before anything is written.
        stage.moveLimitArray[2] = string.IsNullOrEmpty(moveLimit_easy.text) ? 0 :int.Parse(moveLimit_easy.text);
        stage.moveLimitArray[1] = string.IsNullOrEmpty(moveLimit_normal.text) ? 0 : int.Parse(moveLimit_normal.text);
        stage.moveLimitArray[0] = string.IsNullOrEmpty(moveLimit_hard.text) ? 0 : int.Parse(moveLimit_hard.text);
        stage.clearStar3 = string.IsNullOrEmpty(clearStar3.text) ? 0 : int.Parse(clearStar3.text);
        stage.clearStar2 = string.IsNullOrEmpty(clearStar2.text) ? 0 : int.Parse(clearStar2.text);
        stage.clearScore = string.IsNullOrEmpty(clearScore.text) ? 0 : int.Parse(clearScore.text);
        // Empty means 1 here, matching how Load shows a limit of 1.
        stage.creationLimit = string.IsNullOrEmpty(creationLimit.text) ? 1 : int.Parse(creationLimit.text);
        
        stage.creationLimitTable = new int[3];
        stage.creationLimitTable[2] = string.IsNullOrEmpty(creationLimitTable_easy.text) ? 0 : int.Parse(creationLimitTable_easy.text);
        stage.creationLimitTable[1] = string.IsNullOrEmpty(creationLimitTable_normal.text) ? 0 : int.Parse(creationLimitTable_normal.text);
        stage.creationLimitTable[0] = string.IsNullOrEmpty(creationLimitTable_hard.text) ? 0 : int.Parse(creationLimitTable_hard.text);
        stage.musicNumber = string.IsNullOrEmpty(musicNumber.text) ? 0 : int.Parse(musicNumber.text);

        stage.itemLimit_Hammer = itemLimit_Hammer.isOn;
        stage.itemLimit_Shuffle = itemLimit_Shuffle.isOn;
        stage.itemLimit_AddMove = itemLimit_AddMove.isOn;
		stage.bonusBox = bonusBox.isOn;
        stage.memo = memo.text;
        stage.tutorialPrefabName = tutorialName.text;
        // Written with pretty printing, and the file is overwritten in place after the backup
        // copy.
        string json = JsonUtility.ToJson(stage, true);
        Debug.Log(json);

        File.WriteAllText(currWorkingFolder + "/" + mapName + ".json", json);
        // Cleared only once written, so a failed int.Parse above leaves the map marked modified.
        CellEditor.historyManager.SetSave();
        SetMapSettingDirty(false);

    }

    /// <summary>
    /// Returns one more than the highest numeric suffix among this folder's JSON files whose names
    /// contain "backup_&lt;mapName&gt;_", or 1 when there are none. A suffix that isn't a whole
    /// number is skipped.
    /// </summary>
    public int FindBackupNumber(string mapName)
    {
        DirectoryInfo dir = new DirectoryInfo(currWorkingFolder);
        FileInfo[] info = dir.GetFiles("*.json");

        int backupNumber = 0;

        foreach (FileInfo f in info)
        {
            string filename = Path.GetFileNameWithoutExtension(f.Name);
            if (filename.Contains("backup_" + mapName + "_") == false)
            {
                continue;
            }

            // Everything except the prefix is left. For "backup_5_2" and map "5" this gives "2".
            string backupNumberStr = filename.Replace("backup_" + mapName + "_", string.Empty);
      
            int number = 0;
            if (int.TryParse(backupNumberStr, out number))
            {
                if (backupNumber < number)
                {
                    backupNumber = number;
                }
            }
        }

        return backupNumber + 1;
    }

    /// <summary>
    /// When nothing is unsaved, onComplete runs at once. Otherwise the popup is shown and this
    /// returns, and onComplete or onCancle runs later from saveCallback, so callers can't rely on
    /// the action having run. If the save choice throws in Save, onComplete is not reached.
    /// </summary>
    public void CheckSave(System.Action onComplete, System.Action onCancle = null)
    {
        if (isDirty)
        {
            savePopup.SetActive(true);
            saveCallback = (int retVal) =>
            {
                if (retVal == 0)
                {
                    savePopup.SetActive(false);
                    Save();
                    if (onComplete != null)
                        onComplete();
                }
                else if (retVal == 1)
                {
                    savePopup.SetActive(false);
                    if (onComplete != null)
                        onComplete();
                }
                else if (retVal == 2)
                {
                    savePopup.SetActive(false);
                    if (onCancle != null)
                        onCancle();
                }
            };

            return;
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Opens the new-map popup once any unsaved changes are saved or discarded.
    /// </summary>
    public void NewMap()
    {
        CheckSave(delegate () {
            newMapPopup.Open();
            newMapPopup.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Clears the grid, then resets every field to the values Load shows for an empty stage. It
    /// records the size and rebuilds the cells. The field changes here reach the dirty listeners
    /// unless noDirtyTime is raised, as it is during Load.
    /// </summary>
    internal void SetNewMap(string newMapName, int newMapSize)
    {
        // A map created here is saved under the stage currently selected for navigation.
        curStageIdx = stageloaderIdx;
        mapReady = true;
        foreach (CellEditor element in cellList)
        {
            Destroy(element.gameObject);
        }
        cellList.Clear();
        foreach (BrickEditor element in brickList)
        {
            Destroy(element.gameObject);
        }
        brickList.Clear();

        SetMissionMapType(MapMissionType.Basic);
         moveLimit_hard.text = null;
         moveLimit_easy.text = null;
         moveLimit_normal.text = null;
         clearStar3.text = null;
         clearStar2.text = null;
         clearScore.text = null;
         creationLimit.text = null;
         creationLimitTable_easy.text = "3";
         creationLimitTable_normal.text = "2";
         creationLimitTable_hard.text = "1";
         musicNumber.text = null;

        itemLimit_Hammer.isOn = false;
        itemLimit_Shuffle.isOn = false;
        itemLimit_AddMove.isOn = false;
        bonusBox.isOn = false;

        ConditionClear[] conditions = conditionRoot.GetComponentsInChildren<ConditionClear>();
        foreach (ConditionClear condition in conditions)
        {
            condition.dropdown.value = 0;
            condition.count.text = null;
        }

        memo.text = null;
        tutorialName.text = null;

        mapName = newMapName;
        mapSize = (MAPSIZE)newMapSize;
        OnNewMap();
    }

    public void SetMissionMapType(MapMissionType mmType)
    {
        switch (mmType)
        {
            case MapMissionType.Basic:
                mapMissionType_basic.isOn = true;
                break;
            case MapMissionType.Bush:
                mapMissionType_bush.isOn = true;
                break;
            case MapMissionType.Flag:
                mapMissionType_flag.isOn = true;
                break;
            case MapMissionType.Fruit:
                mapMissionType_fruit.isOn = true;
                break;
            case MapMissionType.Score:
                mapMissionType_score.isOn = true;
                break;
            case MapMissionType.Tile:
                mapMissionType_tile.isOn = true;
                break;
            // Double and Triple have no toggle of their own and are shown under the score toggle.
            case MapMissionType.Double:
            case MapMissionType.Triple:
                mapMissionType_score.isOn = true;
                break;
            default:
                mapMissionType_basic.isOn = true;
                break;
        }
        // The loaded type itself is kept, also the ones shown under another toggle.
        curMapMissionType = mmType;
    }

    /// <summary>
    /// Converts forward slashes to backslashes and starts Windows Explorer with the path as its
    /// root view.
    /// </summary>
    public void ShowExplorer(string itemPath)
    {
        Debug.Log(itemPath);
        itemPath = itemPath.Replace(@"/", @"\");
        System.Diagnostics.Process.Start("explorer.exe", "/root," + itemPath);
    }
    /// <summary>
    /// Same conversion, but Explorer opens the parent folder with the item highlighted.
    /// </summary>
    public static void ShowExplorer_Select(string itemPath)
    {
        Debug.Log(itemPath);
        itemPath = itemPath.Replace(@"/", @"\");
        System.Diagnostics.Process.Start("explorer.exe", "/select," + itemPath);
    }
    /// <summary>
    /// Left Control plus Z without left Shift undoes. Left Control with left Shift plus Z, or left
    /// Control plus Y, redoes. Both move the history pointer that isDirty compares.
    /// </summary>
    void Update()
    {
        // undo
        if (Input.GetKey(KeyCode.LeftShift) == false && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z))
        {
            CellEditor.historyManager.Undo();
        }
        // redo
        else if(Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Z) ||
            Input.GetKey(KeyCode.LeftControl)&& Input.GetKeyDown(KeyCode.Y))
        {
            CellEditor.historyManager.Redo();
        }
    }

    /// <summary>
    /// Fills the folder dropdown with the subfolders of StreamingAssets, creating "Normal" when
    /// there are none. It then selects the saved folder name, or index 0 if that name isn't
    /// present.
    /// </summary>
    public void CheckingWorkingFolder()
    {
        DirectoryInfo dir = new DirectoryInfo(Application.streamingAssetsPath);
        DirectoryInfo[] info = dir.GetDirectories();

        List<string> workingFolderList = new List<string>();

        foreach (DirectoryInfo f in info)
        {
            Debug.Log(f.Name);
            workingFolderList.Add(f.Name);
        }
        if(workingFolderList.Count == 0)
        {
            Directory.CreateDirectory(Application.streamingAssetsPath + "/" + "Normal");
            workingFolderList.Add("Normal");
            //기본 폴더 생성
        }
        workingFolder.ClearOptions();
        workingFolder.AddOptions(workingFolderList);
        string wfName = PlayerPrefs.GetString("WORKINGFOLODER", "Normal");

        int findIdx = workingFolder.options.FindIndex((Dropdown.OptionData f) => { return f.text == wfName; });
        if(findIdx == -1)
        {
            findIdx = 0;
        }
        // The old index is kept before the value change so a cancelled prompt can return to it.
        prevWorkingFolderIdx = workingFolder.value;
        workingFolder.value = findIdx;
        OnWorkingFolderChanged(findIdx);
    }
    /// <summary>
    /// Converts an older cell record in place. A cell with uid 0 and an empty data string gets no
    /// block; a null data string doesn't match that test. On Normal tiles, uid 10001 and 10002
    /// become Wood and Stone blocks with uid and data cleared, and other uids a Normal block.
    /// Reverse, Bomb and Stop tiles become Normal blocks with the matching attribute. Other tile
    /// types are left unchanged.
    /// </summary>
    public static void CellDataUpgrade(CellData celldata)
    {
        Debug.Log("celldata " + celldata.uid);
        if (celldata.uid == 0 && celldata.data == System.String.Empty)
        {
            celldata.blockType = BlockType.None;
        }
        else if (celldata.tileType == CellType.Normal)
        {
            if (celldata.uid == 10001)
            {
                celldata.data = System.String.Empty;
                celldata.uid = 0;
                celldata.blockType = BlockType.Wood;
            }
            else if (celldata.uid ==10002)
            {
                celldata.data = System.String.Empty;
                celldata.uid = 0;
                celldata.blockType = BlockType.Stone;
            }
            else
            {
                celldata.blockType = BlockType.Normal;
            }
        }
        else if (celldata.tileType == CellType.Reverse)
        {
            celldata.blockType = BlockType.Normal;
            celldata.attrType1 = CellType1.Reverse;
        }
        else if (celldata.tileType == CellType.Bomb)
        {
            celldata.blockType = BlockType.Normal;
            celldata.attrType1 = CellType1.Bomb;
        }
        else if (celldata.tileType == CellType.Stop)
        {
            celldata.blockType = BlockType.Normal;
            celldata.attrType2 = CellType2.Vine;
        }
    }


    public void UpdateLevelCreation()
    {

    }

    public void DataImporter()
    {
        var paths = StandaloneFileBrowser.OpenFilePanel("Open File", string.Empty, "xlsx", false);
        if (paths.Length > 0)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }
    }


    /// <summary>
    /// Returns 0 for text that isn't an integer, so a failed parse and a real 0 look the same.
    /// </summary>
    public static int TryGetInt(string s)
    {
        int value = 0;
        if (int.TryParse(s, out value))
        {
            return value;
        }

        return 0;
    }

    /// <summary>
    /// Returns false for text that isn't "true" or "false", ignoring case.
    /// </summary>
    public static bool TryGetBool(string s)
    {
        bool boolValue = false;
        if (bool.TryParse(s, out boolValue))
        {
            return boolValue;
        }

        return false;
    }

    /// <summary>
    /// Returns only files whose name is a whole number, in numeric order, e.g. "9.json" before
    /// "10.json". Other names sort last as Int32.MaxValue and are then removed, so backups are left
    /// out.
    /// </summary>
    public string[] GetStageFileList()
    {
        string [] filelist =Directory.GetFiles(currWorkingFolder, "*.json");
        System.Array.Sort(filelist, delegate(string a, string b)
        {
            string a0 = Path.GetFileNameWithoutExtension(a);
            string b0 = Path.GetFileNameWithoutExtension(b);

            int an, bn;
            if (!int.TryParse(a0, out an)) an = System.Int32.MaxValue;
            if (!int.TryParse(b0, out bn)) bn = System.Int32.MaxValue;
            return an.CompareTo(bn);
        });

        List<string> filelist2 = new List<string>(filelist);

        filelist2.RemoveAll((p) => {
            string fileName = Path.GetFileNameWithoutExtension(p);
            int value;
            return (int.TryParse(fileName, out value) == false);
                });
        return filelist2.ToArray();
    }
    /// <summary>
    /// Needs a repeat count. After the save prompt, the AI test runs on the selected stage's file;
    /// a count of 0 or less does nothing.
    /// </summary>
    public void TestCurrent()
    {
        if (String.IsNullOrEmpty(testRepeatCount.text))
        {
            return;
        }

        CheckSave(delegate () {
            int testTryCount = int.Parse(testRepeatCount.text);;

            if (testTryCount > 0)
            {
                string filePath = currWorkingFolder + "/" + (stageloaderIdx + 1) + ".json";
                AIManager.instance.TestCurrentStage(filePath,currWorkingFolderName, stageloaderIdx + 1, testTryCount);
            }
        });
    }
    /// <summary>
    /// All three fields must be filled. The range must have positive numbers with start strictly
    /// below end, so 5 to 5 runs nothing.
    /// </summary>
    public void TestDefault()
    {
        if (String.IsNullOrEmpty(testEndStage.text))
        {
            return;
        }
        if (String.IsNullOrEmpty(testStartStage.text))
        {
            return;
        }
        if (String.IsNullOrEmpty(testRepeatCount.text))
        {
            return;
        }
        CheckSave(delegate () {
            int testTryCount = int.Parse(testRepeatCount.text);
            int testStartCount = int.Parse(testStartStage.text);
            int testLastCount = int.Parse(testEndStage.text);
    
            if (testTryCount > 0 && testStartCount > 0 && testLastCount > 0 && testStartCount < testLastCount)
            {
                AIManager.instance.TestDefaultStage(currWorkingFolderName, testStartCount, testLastCount, testTryCount);
            }
        });
    }
    /// <summary>
    /// Same checks as TestDefault before the AI generate test runs over the range.
    /// </summary>
    public void TestGenerate()
    {
        if (String.IsNullOrEmpty(testEndStage.text))
        {
            return;
        }
        if (String.IsNullOrEmpty(testStartStage.text))
        {
            return;
        }
        if (String.IsNullOrEmpty(testRepeatCount.text))
        {
            return;
        }
        CheckSave(delegate () {
            int testTryCount = int.Parse(testRepeatCount.text);
            int testStartCount = int.Parse(testStartStage.text);
            int testLastCount = int.Parse(testEndStage.text);

            if (testTryCount > 0 && testStartCount > 0 && testLastCount > 0 && testStartCount < testLastCount)
            {
                AIManager.instance.TestGenerateStage(currWorkingFolderName, testStartCount, testLastCount, testTryCount);
            }
        });
    }

    /// <summary>
    /// Deletes gb.bin from persistentDataPath. Any exception from the delete is caught and ignored.
    /// </summary>
    public void RemovePlayerData()
    {
        string fileFullDir = Application.persistentDataPath;
        string PlayerDataFilePath = fileFullDir + "/gb.bin";
        try
        {
            File.Delete(PlayerDataFilePath);
        }
        catch (Exception)
        {

        }
    }

    public void DataExport()
    {

    }
    /// <summary>
    /// Counts consecutive stage files from 1.json and stops at the first gap. With 1, 2, 3 and 5
    /// present it returns 3.
    /// </summary>
    public int GetLastStageNumber()
    {
        bool isExist = false;
        int idx = 0;
        do
        {
            string path = currWorkingFolder + "/" + (idx + 1) + ".json";
            isExist = File.Exists(path);

            if (isExist)
            {
                ++idx;
            }

        } while (isExist);
        return idx;
    }
}
