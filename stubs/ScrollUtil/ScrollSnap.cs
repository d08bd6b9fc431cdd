// Stand-in for the ScrollUtil.ScrollSnap paging component: moves between cells and reports when a move has settled.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace ScrollUtil
{
    /// <summary>
    /// cellIndex counts cells from the first one shown, actualIndex counts them in the endless
    /// row (the two differ by a fixed offset). CurrentIndex is actualIndex wrapped to itemCount;
    /// with itemCount 0 (unknown) the row has no end on the right and CurrentIndex is not wrapped.
    /// onLerpComplete fires lerpTime seconds after a move.
    /// </summary>
    public class ScrollSnap : MonoBehaviour
    {
        public UnityEvent onLerpComplete = new UnityEvent();
        public int itemCount;
        public float lerpTime = 0.25f;
        [NonSerialized] public int actualIndex;
        [NonSerialized] public int cellIndex;
        float left = -1f;

        public int CurrentIndex
        {
            get { return itemCount > 0 ? ((actualIndex % itemCount) + itemCount) % itemCount : Mathf.Max(0, actualIndex); }
        }

        public void MoveToIndex(int index)
        {
            if (itemCount <= 0 && index < 0) index = 0;
            int offset = actualIndex - cellIndex;
            cellIndex = index;
            actualIndex = offset + index;
            left = lerpTime;
        }

        public void SnapToNext() { MoveToIndex(cellIndex + 1); }

        public void SnapToPrev() { MoveToIndex(cellIndex - 1); }

        void Update()
        {
            if (left < 0f) return;
            left -= Time.unscaledDeltaTime;
            if (left < 0f) onLerpComplete.Invoke();
        }
    }
}
