using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class UIStageList : MonoBehaviour, IEnhancedScrollerDelegate {

    public UIStageItemView prefab;

    public EnhancedScroller scroller;

    public float scrollposition;

    // Use this for initialization
    void Start () {
        scroller.Delegate = this;
        scroller.ReloadData();

        var index = scroller.ScrollRectSize + scroller.ScrollSize;
        // Jumps to the row holding the next stage. With lastOpenLevel 9, (9+1)/4 = row 2, giving
        // 187*2-10 = 364.
        int numItemsToScroll = (PlayerData.instance.lastOpenLevel + 1) / 4;
        scrollposition = scroller.ScrollPosition = 187 * numItemsToScroll - 10;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // get a cell from the scroller
        UIStageItemView cellView = scroller.GetCellView(prefab) as UIStageItemView;

        // set the name of the game object to the cell's index
        // this is optional, but it helps up debug the objects in 
        // the scene hierarchy
        cellView.name = "Cell " + (dataIndex * 4).ToString() + " to " + (dataIndex * 4 + 4 - 1).ToString();

        // in this example, we just pass the data to our cell's view which will update its UI
        if(dataIndex == (PlayerData.instance.lastOpenLevel + 1)/ 4)
            cellView.SetData(dataIndex * 4, true);
        else
            cellView.SetData(dataIndex * 4, false);

        // return the cell to the scroller
        return cellView;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // The taller size (385 vs 189) leaves room for the info panel spawned on that row.
        if (dataIndex == (PlayerData.instance.lastOpenLevel + 1) / 4)
            return 385;
        return 189;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Rounds MAX_STAGE/4 up; for example, 50 stages give 13 rows, the last holding two.
        int count = Data_Manager.MAX_STAGE / 4;
        if(Data_Manager.MAX_STAGE % 4 > 0)
        {
            count += 1;
        }

        return count;
    }
}
