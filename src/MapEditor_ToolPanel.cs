/*
 * Builds the map editor's tool palette in Start by instantiating the same prefab once per tool
 * into four groups. Each CreateToolItem call copies a layer, tool type, subtype, label and
 * optional icon onto the new ToolItem. The panel is exposed through the static Instance, which is
 * set in Awake and cleared in OnDestroy.
 */
using UnityEngine;

public class MapEditor_ToolPanel : MonoBehaviour
{
    public GameObject toolItemPrefab;
    public RectTransform group1;
    public RectTransform group2;
    public RectTransform group3;
    public RectTransform group4;
    public Sprite[] imageAssets;

    public static MapEditor_ToolPanel Instance = null;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        // Each REMOVE entry carries the layer number it targets and passes no sprite, so its icon
        // is disabled.
        CreateToolItem(group1, "속성삭제", 1, ToolItemType.REMOVE, 0, null);               //원소 삭제
        CreateToolItem(group1, "과일", 1, ToolItemType.FRUIT, 0, imageAssets[0]);
        CreateToolItem(group1, "폭탄", 1, ToolItemType.BOMB, 0, imageAssets[4]);
        CreateToolItem(group1, "혼란", 1, ToolItemType.REVERSE, 0, imageAssets[5]);
        // The two time bomb tools share a type and an icon and differ only by subtype 0 or 1.
        CreateToolItem(group1, "시한폭탄 (+)", 1, ToolItemType.TIMEBOMB, 0, imageAssets[2]);
        CreateToolItem(group1, "시한폭탄 (-)", 1, ToolItemType.TIMEBOMB, 1, imageAssets[2]);

        CreateToolItem(group1, "넝쿨삭제", 2, ToolItemType.REMOVE, 0, null);
        CreateToolItem(group1, "넝쿨", 2, ToolItemType.VINE, 0, imageAssets[7]);

        CreateToolItem(group1, "낙엽삭제", 3, ToolItemType.REMOVE, 0, null);
        CreateToolItem(group1, "낙엽1", 3, ToolItemType.LEAVES, 1, imageAssets[3]);
        CreateToolItem(group1, "낙엽2", 3, ToolItemType.LEAVES, 2, imageAssets[3]);
        CreateToolItem(group1, "낙엽3", 3, ToolItemType.LEAVES, 3, imageAssets[3]);
        CreateToolItem(group1, "낙엽4", 3, ToolItemType.LEAVES, 4, imageAssets[3]);

        // This NONE entry has no label; ToolItem.Start greys it out and stops its background from
        // catching pointer events.
        CreateToolItem(group1, string.Empty, -1, ToolItemType.NONE, 0, null);
        CreateToolItem(group1, "벽돌", -1, ToolItemType.BRICK, 0, null);

        CreateToolItem(group2, "숫자삭제", 4, ToolItemType.REMOVE, 0, null);            //움직임 숫자
        // i runs from 1 to 12, so the number tools are 2, 4, 8 and so on up to 4096, and each
        // value serves as both label and subtype.
        for (int i = 1; i < 13; i++)
        {
            // Mathf.Pow returns a float, and the int cast is exact for these powers of two, so
            // 2^12 gives 4096.
            int p = (int)Mathf.Pow(2, i);
            CreateToolItem(group2, p.ToString(), 4, ToolItemType.BLOCK, p, null);
        }

        CreateToolItem(group3, "블록제거", 4, ToolItemType.REMOVE, 0, null);
        CreateToolItem(group3, "석상", 4, ToolItemType.STONE, 0, imageAssets[6]);
        CreateToolItem(group3, "나무", 4, ToolItemType.WOOD, 0, imageAssets[8]);
        CreateToolItem(group3, "수풀1", 4, ToolItemType.BUSH, 1, imageAssets[1]);
        // Bush subtypes use sprites 1, 14, 15 and 16, so imageAssets needs at least 17 entries or
        // these calls throw.
        CreateToolItem(group3, "수풀2", 4, ToolItemType.BUSH, 2, imageAssets[14]);
        CreateToolItem(group3, "수풀3", 4, ToolItemType.BUSH, 3, imageAssets[15]);
        CreateToolItem(group3, "수풀4", 4, ToolItemType.BUSH, 4, imageAssets[16]);

        CreateToolItem(group3, "바닥삭제", 5, ToolItemType.REMOVE, 0, null);           //바닥
        CreateToolItem(group3, "바닥1", -1, ToolItemType.FLOOR, 1, imageAssets[10]);
        CreateToolItem(group3, "바닥2", -1, ToolItemType.FLOOR, 2, imageAssets[11]);
        CreateToolItem(group3, "바닥3", -1, ToolItemType.FLOOR, 3, imageAssets[12]);
        CreateToolItem(group3, "바닥4", -1, ToolItemType.FLOOR, 4, imageAssets[13]);

        CreateToolItem(group4, "깃발제거", 6, ToolItemType.REMOVE, 0, null);            //깃발
        for (int i = 1; i < 13; i++)
        {
            int p = (int)Mathf.Pow(2, i);
            // The flag tools repeat the same powers of two, all with one shared sprite.
            CreateToolItem(group4, p.ToString(), -1, ToolItemType.FLAG, p, imageAssets[9]);
        }
    }

    /// <summary>
    /// The prefab must carry a ToolItem whose itemName and iconImage are assigned, because every
    /// call writes to both.
    /// </summary>
    public void CreateToolItem(RectTransform parentGroup, string itemName, int layer, ToolItemType itemType, int itemSubType = 0, Sprite iconSprite = null)
    {
        GameObject itemObject = Instantiate(toolItemPrefab, parentGroup);
        ToolItem item = itemObject.GetComponent<ToolItem>();
        item.layer = layer;
        item.itemType = itemType;
        item.itemSubType = itemSubType;
        item.itemName.text = itemName;

        // A null sprite disables the icon Image rather than showing it empty.
        if (iconSprite == null)
        {
            item.iconImage.enabled = false;
        }
        else
        {
            item.iconImage.sprite = iconSprite;
        }
    }
}
