/*
 * One row of the stage list, holding four stage buttons. UIStageList calls SetData with the row's
 * first stage index and whether the row holds the next stage to play, which adds a pooled info
 * panel. Hide takes the row out of layout and culls its buttons; Show only puts it back in layout.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Lean.Pool;

public class UIStageItemView : EnhancedScrollerCellView
{
    public UIStageItem[] rowCellViews;
    public Image inHouseImage;
    public LayoutElement layout;

    public Transform randomBoxInfoRoot;
    public GameObject randomBoxInfoPrefab;
    private GameObject randomBoxInfo;

    /// <summary>
    /// Replaces any layout assigned in the inspector with this object's own LayoutElement.
    /// </summary>
    void Start()
    {
        layout = GetComponent<LayoutElement>();
    }

    /// <summary>
    /// Sets the data for each cell in this row view
    /// </summary>
    /// <param name="startingIndex">The starting index for the cells in this row</param>
    public void SetData(int startingIndex, bool showInhouse)
    {
        // The panel is spawned once and kept while the flag stays true; a reused row without the
        // flag returns it to the pool.
        if (showInhouse)
        {
            if (!randomBoxInfo)
            {
                randomBoxInfo = LeanPool.Spawn(randomBoxInfoPrefab, Vector3.zero, Quaternion.identity, randomBoxInfoRoot);
            }
        }
        else
        {
            if(randomBoxInfo)
            {
                LeanPool.Despawn(randomBoxInfo, 0);
                randomBoxInfo = null;
            }
        }
        

        // Stages at or past MAX_STAGE are hidden. Stages up to lastOpenLevel+1 are unlocked with
        // saved stars, and later ones are locked with none. With startingIndex 8 and lastOpenLevel
        // 9, stages 8 to 10 are open and 11 is locked.
        for (var i = 0; i < 4; i++)
        {
            // update the cell
            if (startingIndex + i >= Data_Manager.MAX_STAGE)
            {
                rowCellViews[i].SetVisible(false);
            }
            else
            {
                rowCellViews[i].SetVisible(true);
                if (startingIndex + i <= PlayerData.instance.lastOpenLevel + 1)
                {
                    var scoreData = PlayerData.instance.GetScore(startingIndex + i);
                    rowCellViews[i].SetItem(startingIndex + i, scoreData.star, false);
                }
                else
                {
                    rowCellViews[i].SetItem(startingIndex + i, 0, true);
                }
                
            }
        }
    }

    public void Show()
    {
        layout.ignoreLayout = false;
    }

    public void Hide()
    {
        layout.ignoreLayout = true;
        for (var i = 0; i < 4; i++)
        {
            rowCellViews[i].SetVisible(false);
        }
    }
}
