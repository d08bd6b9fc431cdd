/*
 * Feeds an album scroller and reports the selected album index through onSelected. SetData stores
 * the titles that GetCellView pairs by index with albumImages. ScrollReset reloads and jumps to
 * currAlbum, and a snap or JumpToIndex also calls onSelected. onSelected must therefore be set
 * before any of these run.
 */
using UnityEngine;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;
using Lean.Localization;
using UnityEngine.EventSystems;
using System;

public class BeatSelectScrollManager : MonoBehaviour, IEnhancedScrollerDelegate, IBeginDragHandler, IEndDragHandler
{
    public Sprite[] albumImages;
    string[] albumTitles;
    public EnhancedScroller scroller;
    public BoxMusicCellView prefab;

    bool isInit = false;
    public Action<int> onSelected;

    public int currAlbum;

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Each request instantiates a fresh cell from prefab.
        BoxMusicCellView cellView = Instantiate(prefab);

        cellView.SetData(albumImages[dataIndex], albumTitles[dataIndex]);

        return cellView;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 720;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // The count is fixed at 5, so albumImages and the titles from SetData need at least five
        // entries or GetCellView fails on the index.
        return 5;
    }

    void Start()
    {

    }

    void OnEnable()
    {

    }

    private void Awake()
    {
        scroller.scrollerSnapped = onScrollSnapped;
        scroller.Delegate = this;
    }

    public void ScrollReset()
    {
        scroller.ReloadData(0);
        // Jumps with no tween, then reports currAlbum at once rather than waiting for a snap
        // callback.
        scroller.JumpToDataIndex(currAlbum, 0, 0, true);
        onSelected(currAlbum);

        Debug.Log("ScrollReset " + currAlbum);

        isInit = true;
    }

    void onScrollSnapped(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView)
    {
        Debug.Log("onScrollSnapped : " + dataIndex);
        onSelected(dataIndex);
    }

    void Update()
    {

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void SetData(string[] albumTitle, Sprite[] albumCover)
    {
        albumTitles = albumTitle;
    }

    public void JumpToIndex(int idx)
    {
        scroller.JumpToDataIndex(idx, 0, 0, true, EnhancedScroller.TweenType.linear, 0.25f, () =>
        {
            onSelected(idx);
        });
    }
}
