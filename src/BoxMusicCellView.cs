/*
 * Scroller cell that shows one album's cover sprite and title text, set together through SetData.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Lean.Localization;

public class BoxMusicCellView : EnhancedScrollerCellView
{
	public Image album;
	public Text albumTitle;

    public void SetData(Sprite albumImage, string albumName)
    {
        album.sprite = albumImage;
        albumTitle.text = albumName;
    }
}
