// Stand-in for the EnhancedScroller UI library (EnhancedUI.EnhancedScroller): a list that asks its delegate for cells and keeps the visible ones.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public delegate void CellViewSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView);

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        [NonSerialized] public int cellIndex;
        [NonSerialized] public int dataIndex;
        [NonSerialized] public bool active;
    }

    /// <summary>
    /// ReloadData asks the delegate for the cell count and sizes and keeps views for the cells
    /// that lie in the view (all of them when there are few). Cells leaving the view are
    /// deactivated and handed out again by GetCellView. Positions run along scrollDirection;
    /// cells sit under a "Container" child moved by ScrollPosition.
    /// </summary>
    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType { immediate, linear, easeInQuad, easeOutQuad, easeInOutQuad }
        /// <summary>
        /// Only Vertical exists in this stub; the EnhancedScroller library also offers Horizontal.
        /// </summary>
        public enum ScrollDirectionEnum { Vertical }

        /// <summary>View length used when the scroller's RectTransform has no size.</summary>
        public const float DefaultViewSize = 1280f;
        const int AllCellsLimit = 8;

        public ScrollDirectionEnum scrollDirection;
        public float spacing;
        public bool snapping;
        public float snapWatchOffset = 0.5f;
        public float snapJumpToOffset = 0.5f;
        public float snapCellCenterOffset = 0.5f;
        public TweenType snapTweenType = TweenType.immediate;
        public float snapTweenTime;
        [NonSerialized] public CellViewSnappedDelegate scrollerSnapped;

        IEnhancedScrollerDelegate del;
        bool reloadPending;
        readonly List<float> sizes = new List<float>(), offsets = new List<float>();
        readonly List<EnhancedScrollerCellView> activeCells = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> recycledCells = new List<EnhancedScrollerCellView>();
        Transform container;
        float scrollPosition, contentSize, watchedPosition;
        bool tweening;
        float tweenFrom, tweenTo, tweenTime, tweenPassed;
        TweenType tweenType;
        Action tweenDone;

        public IEnhancedScrollerDelegate Delegate
        {
            get { return del; }
            set { del = value; reloadPending = true; }
        }

        public float ScrollRectSize
        {
            get
            {
                var rt = transform as RectTransform;
                float s = rt == null ? 0f : (scrollDirection == ScrollDirectionEnum.Vertical ? rt.rect.height : rt.rect.width);
                return s > 0f ? s : DefaultViewSize;
            }
        }

        public float ScrollSize { get { return Mathf.Max(0f, contentSize - ScrollRectSize); } }

        /// <summary>Setting it scrolls (clamped to 0..ScrollSize); with snapping on, the scroller then snaps.</summary>
        public float ScrollPosition
        {
            get { return scrollPosition; }
            // Nothing in this stub scrolls by touch: the position moves only through this setter,
            // JumpToDataIndex and Snap. The library follows drags of its ScrollRect.
            set { SetPosition(value); }
        }

        Transform Container
        {
            get
            {
                if (container == null)
                {
                    container = new GameObject("Container").transform;
                    container.SetParent(transform, false);
                }
                return container;
            }
        }

        public void ReloadData(float scrollPositionFactor = 0f)
        {
            reloadPending = false;
            foreach (var cell in activeCells.ToArray()) Recycle(cell);
            sizes.Clear();
            offsets.Clear();
            contentSize = 0f;
            if (del != null)
            {
                int n = del.GetNumberOfCells(this);
                for (int i = 0; i < n; i++)
                {
                    if (i > 0) contentSize += spacing;
                    offsets.Add(contentSize);
                    sizes.Add(del.GetCellViewSize(this, i));
                    contentSize += sizes[i];
                }
            }
            scrollPosition = Mathf.Clamp(scrollPositionFactor * ScrollSize, 0f, ScrollSize);
            watchedPosition = scrollPosition;
            Refresh();
        }

        /// <summary>A recycled view made from the same prefab, or a new copy of the prefab.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            var cell = recycledCells.Find(c => c != null && c.cellIdentifier == cellPrefab.cellIdentifier);
            if (cell != null)
            {
                recycledCells.Remove(cell);
                return cell;
            }
            cell = Instantiate(cellPrefab);
            cell.transform.SetParent(Container, false);
            return cell;
        }

        public EnhancedScrollerCellView GetCellViewAtDataIndex(int dataIndex)
        {
            return activeCells.Find(c => c != null && c.dataIndex == dataIndex);
        }

        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null)
        {
            if (dataIndex < 0 || dataIndex >= sizes.Count)
            {
                if (jumpComplete != null) jumpComplete();
                return;
            }
            float target = offsets[dataIndex] + cellOffset * sizes[dataIndex] - scrollerOffset * ScrollRectSize;
            if (!useSpacing && dataIndex > 0) target -= spacing;
            target = Mathf.Clamp(target, 0f, ScrollSize);
            if (tweenType == TweenType.immediate || tweenTime <= 0f)
            {
                SetPosition(target);
                watchedPosition = scrollPosition;
                if (jumpComplete != null) jumpComplete();
                return;
            }
            tweening = true;
            tweenFrom = scrollPosition;
            tweenTo = target;
            this.tweenTime = tweenTime;
            this.tweenType = tweenType;
            tweenPassed = 0f;
            tweenDone = jumpComplete;
        }

        /// <summary>Jumps the cell under the watch point to the jump point and reports it to scrollerSnapped.</summary>
        public void Snap()
        {
            if (sizes.Count == 0) return;
            float watch = scrollPosition + ScrollRectSize * snapWatchOffset;
            int index = offsets.FindLastIndex(o => o <= watch);
            if (index < 0) index = 0;
            JumpToDataIndex(index, snapJumpToOffset, snapCellCenterOffset, true, snapTweenType, snapTweenTime, () =>
            {
                // This stub has no loop mode, so cellIndex and dataIndex are the same index here;
                // in the library they differ when the scroller loops.
                if (scrollerSnapped != null) scrollerSnapped(this, index, index, GetCellViewAtDataIndex(index));
            });
        }

        void SetPosition(float value)
        {
            value = Mathf.Clamp(value, 0f, ScrollSize);
            if (value == scrollPosition) return;
            scrollPosition = value;
            Refresh();
        }

        void Recycle(EnhancedScrollerCellView cell)
        {
            activeCells.Remove(cell);
            if (cell == null) return;
            cell.active = false;
            cell.gameObject.SetActive(false);
            recycledCells.Add(cell);
        }

        void Refresh()
        {
            bool vertical = scrollDirection == ScrollDirectionEnum.Vertical;
            // The stub moves the Container's localPosition itself, while the library drives the
            // position through its ScrollRect's normalized position.
            Container.localPosition = vertical ? new Vector3(0f, scrollPosition, 0f) : new Vector3(-scrollPosition, 0f, 0f);
            int first = 0, last = sizes.Count - 1;
            // With AllCellsLimit or fewer cells, this stub keeps a view for every cell. For
            // example, 8 cells of which 3 fit in view all stay active. The library keeps views
            // only for cells in or near the view.
            if (sizes.Count > AllCellsLimit)
            {
                float end = scrollPosition + ScrollRectSize;
                while (first < last && offsets[first] + sizes[first] < scrollPosition) first++;
                while (last > first && offsets[last] > end) last--;
            }
            foreach (var cell in activeCells.ToArray())
                if (cell == null || cell.dataIndex < first || cell.dataIndex > last) Recycle(cell);
            if (del == null) return;
            for (int i = first; i <= last; i++)
            {
                if (GetCellViewAtDataIndex(i) != null) continue;
                var cell = del.GetCellView(this, i, i);
                if (cell == null) continue;
                cell.transform.SetParent(Container, false);
                cell.transform.localPosition = vertical ? new Vector3(0f, -offsets[i], 0f) : new Vector3(offsets[i], 0f, 0f);
                cell.cellIndex = i;
                cell.dataIndex = i;
                cell.active = true;
                cell.gameObject.SetActive(true);
                activeCells.Add(cell);
            }
        }

        void Update()
        {
            if (reloadPending && del != null) ReloadData();
            if (tweening)
            {
                tweenPassed += Time.unscaledDeltaTime;
                float t = Mathf.Clamp01(tweenPassed / tweenTime);
                float e = tweenType == TweenType.easeInQuad ? t * t
                    : tweenType == TweenType.easeOutQuad ? t * (2f - t)
                    : tweenType == TweenType.easeInOutQuad ? (t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t)
                    : t;
                SetPosition(tweenFrom + (tweenTo - tweenFrom) * e);
                watchedPosition = scrollPosition;
                if (t >= 1f)
                {
                    tweening = false;
                    var done = tweenDone;
                    tweenDone = null;
                    if (done != null) done();
                }
            }
            else if (snapping && scrollPosition != watchedPosition)
            {
                watchedPosition = scrollPosition;
                Snap();
            }
        }
    }
}
