/*
 * Builds one CollectionItem row per collection set once in Awake. Each time the popup is enabled
 * it refreshes every row and scrolls to the top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectionPopup : MonoBehaviour
{
    public RectTransform collectionRoot;
    public Transform collectionSetRoot;
    public GameObject collectionPrefab;

    public ScrollRect scrollrect;

    List<CollectionItem> collectionSetList;
    private void Awake()
    {
        collectionSetList = new List<CollectionItem>();

        var mcDataSets = Data_Manager.Instance.gamedata.musicCollectionDataSet;
        int setCount = Data_Manager.Instance.gamedata.musicCollectionDataSet.Length;

        for (int i = 0; i < setCount; i++)
        {
            var go = Instantiate(collectionPrefab, collectionSetRoot);

            var rectTransform = go.GetComponent<RectTransform>();
            // Rows are spaced 300 units apart from y=-150, so the third row (i=2) sits at -750.
            rectTransform.anchoredPosition = new Vector2(360, -150 - (i * 300));

            var item = go.GetComponent<CollectionItem>();
            collectionSetList.Add(item);
            item.SetItem(mcDataSets[i]);
        }

        // Content height covers the rows plus a margin and the banner; for 4 sets it is 410 + 1200
        // + banner height.
        collectionRoot.sizeDelta = new Vector2(720, 410 + (300 * setCount) + MainSceneScript.CalculateBannerHeight());
    }

    private void OnEnable()
    {
        foreach(var item in collectionSetList)
        {
            item.UpdateItem();
        }

        scrollrect.verticalNormalizedPosition = 1;
    }
}
