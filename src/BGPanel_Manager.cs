/*
 * Builds the play board: it reads the grid size, fits the board and its backgrounds to a UI
 * anchor, spawns one BGPanel_Script per cell, places bricks between cells, then applies target
 * numbers and floors per tile. Init must run after Data_Manager holds the stage data and
 * MainSceneScript's cameras exist. Cells end up in m_BG_List at [x, y] for other code to reach.
 */
using UnityEngine;

public class BGPanel_Manager : MonoBehaviour, IInit
{
    public GameObject m_BGRoot;
    public GameObject m_BlockPanel_Prefab;
    public GameObject m_Brick_Prefab;
    public GameObject m_Brick_Width_Prefab;
    public BlockCreate_Manager m_BlockCreateManager;

    /// <summary>
    /// Indexed [x, y]; Init replaces this 4x4 array with one sized to the stage map.
    /// </summary>
    public BGPanel_Script[,] m_BG_List = new BGPanel_Script[4, 4];

    public RectTransform m_BoardCenter;

    /// <summary>
    /// Start offsets and board size are recomputed in Init; spaceX and spaceY are the unscaled
    /// world distance between neighbouring cells.
    /// </summary>
    private float startX = -1.78f;
    private float startY = -1.34f;

    private float spaceX = 1.21f;
    private float spaceY = 1.62f;

    private float boardWidth = 126f;
    private float boardHeight = 165f;

    public BGPanel_Manager()
    {

    }

    public void Init()
    {
        int sizeY = 4;
        int sizeX = 4;

        // Outside Stage mode the board stays 4x4.
        if (MainSceneScript.mode == GameMode.Stage)
        {
            sizeX = Data_Manager.Instance.m_StageData.mapSizeX;
            sizeY = Data_Manager.Instance.m_StageData.mapSizeY;
        }
        m_BG_List = new BGPanel_Script[sizeX, sizeY];

        boardWidth = spaceX * sizeX;
        boardHeight = spaceY * sizeY;

       

        // Wide boards shrink to fit four columns' width: 5 columns gives 0.8, while 4 or fewer
        // give 1.
        float columnScale = Mathf.Clamp01(4f / sizeX);
        // The anchor's UI position goes through screen space to land in game-camera world space.
        Vector2 boardCenter = MainSceneScript.Instance.camUI.WorldToScreenPoint(m_BoardCenter.position);
        boardCenter = MainSceneScript.Instance.camGame.ScreenToWorldPoint(boardCenter);
        // Shrinks the board when the anchor rect is shorter than the reference height; it never
        // enlarges past 1.
        float heightScale = Mathf.Clamp01(m_BoardCenter.rect.height /787.0952f);

        Transform bg1 = Data_Manager.Instance.m_Button_Manager.m_BG1.transform;
        Transform bg2 = Data_Manager.Instance.m_Button_Manager.m_BG2.transform;
        // Boards narrower than 4 shrink the backgrounds by sizeX/4 instead (3 columns gives 0.75),
        // and heightScale is dropped.
        if (sizeX < 4f)
        {
             heightScale = 1;
            bg1.localScale *= (sizeX / 4f);
            bg2.localScale *= (sizeX / 4f);
        }
        else
        {
            bg1.localScale *= heightScale;
            bg2.localScale *= heightScale;
        }
        Data_Manager.Instance.m_Button_Manager.m_BG1.transform.position = boardCenter;
        Data_Manager.Instance.m_Button_Manager.m_BG2.transform.position = new Vector3(boardCenter.x, boardCenter.y - 0.0376948f, 0);
       
        // Centres the grid on the anchor: for 4 columns, (-4.84 * 0.5 + 0.605) = -1.815, then
        // scaled.
        startX = boardCenter.x + ((-boardWidth * 0.5f + spaceX * 0.5f) * columnScale * heightScale);
        startY = boardCenter.y + ((-boardHeight * 0.5f + spaceY * 0.5f) * columnScale * heightScale); 
        
        m_BGRoot.transform.localScale = Vector3.one * columnScale * heightScale;
        // Blocks share the board's scale so they match the cell size.
        BlockCreate_Manager.m_Root.localScale = m_BGRoot.transform.localScale;
         // These are fields, so the scaled spacing stays in effect after Init returns.
         spaceX *= Mathf.Clamp01(4f / sizeX) * heightScale;
         spaceY *= Mathf.Clamp01(4f / sizeX) * heightScale;

        StageData _data = Data_Manager.Instance.m_StageData;
    
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                // Cell positions are world coordinates offset by the root's position; y grows
                // upward from startY.
                Vector3 pos = new Vector3(startX + spaceX * x, startY + spaceY * y, 1) + m_BGRoot.transform.position;
                GameObject panelObject = Instantiate(m_BlockPanel_Prefab, pos, Quaternion.identity, m_BGRoot.transform);
                BGPanel_Script bgPanel = panelObject.GetComponent<BGPanel_Script>();
                bgPanel.x = x;
                bgPanel.y = y;
                bgPanel.m_CurrentPos = new Vector2(x, y);
                m_BG_List[x, y] = bgPanel;

                // Bricks come from a flattened grid of (2 * sizeY - 1) rows by (2 * sizeX - 1)
                // columns, read from the top row down; odd slots lie between cells.
                if(_data.bricks.Length > 0)
                {
                    int xLength = (sizeX - 1) + sizeX;
                    if((sizeX-1) > x)
                    {
                        // Vertical brick right of cell x; with a 4x4 map, x = 0 and y = 3 gives 0
                        // * 14 + 1 = 1, and it is placed halfway to column x + 1.
                        int brickIndex = ((sizeY - 1 - y) * 2 * xLength) + ((x * 2) + 1);
                        
                        if(_data.bricks[brickIndex])
                        {
                            int newRow = sizeY - 1 - y;
                            Vector3 brickPos = new Vector3(startX + spaceX * x + spaceX * 0.5f, startY + spaceY * newRow, 1) + m_BGRoot.transform.position;
                            GameObject brick = Instantiate(m_Brick_Prefab, brickPos, Quaternion.identity, m_BGRoot.transform);
                            brick.name = newRow + "_" + brickIndex;
                        }
                       
                    }
                    if ((sizeY - 1) > y)
                    {
                        // Horizontal brick on an odd row; with a 4x4 map, x = 0 and y = 0 gives (2
                        // * 2 + 1) * 7 + 0 = 35, placed half a cell below row newRow.
                        int brickIndex = (((sizeY-1 - (y + 1)) * 2 + 1) * xLength) + (x * 2);
                        
                        if (_data.bricks[brickIndex])
                        {
                            int newRow = sizeY - 1 - y;
                            Vector3 brickPos = new Vector3(startX + spaceX * x, startY + spaceY * newRow - spaceY*0.5f, 1) + m_BGRoot.transform.position;
                            GameObject brick = Instantiate(m_Brick_Width_Prefab, brickPos, Quaternion.identity, m_BGRoot.transform);
                            brick.name = newRow + "_" + brickIndex;
                        }
                        
                    }
                }
            }
        }




        // Each tile's x and y must lie within the map size or the indexing below throws.
        int _length = _data.tiles.Length;

        for (int i = 0; i < _length; i++)
        {
            // A targetBlock of -1 means the tile has no target.
            if(_data.tiles[i].targetBlock > -1)
            {
                m_BG_List[_data.tiles[i].x, _data.tiles[i].y].SetTargetNum(_data.tiles[i].targetBlock);
            }
            // Floor 0 means a plain tile; positive values set both the floor type and the floor.
            if (_data.tiles[i].floor > 0)
            {
                m_BG_List[_data.tiles[i].x, _data.tiles[i].y].SetFloorType(_data.tiles[i].floor);
                m_BG_List[_data.tiles[i].x, _data.tiles[i].y].SetFloor(_data.tiles[i].floor);
            }
        }
    }
}
