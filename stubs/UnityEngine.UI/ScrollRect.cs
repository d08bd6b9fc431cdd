// Stand-in for Unity's UnityEngine.UI layout parts (ScrollRect, LayoutElement): they hold their values and lay nothing out.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 position = new Vector2(0f, 1f);

        // Unset, it is the usual "Viewport/Content" child where the object has one (a placeholder answers with one).
        public RectTransform content
        {
            get { if (m_Content == null) m_Content = transform.Find("Viewport/Content") as RectTransform; return m_Content; }
            set => m_Content = value;
        }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged ??= new ScrollRectEvent(); set => m_OnValueChanged = value; }

        // 0..1 per axis (0,1 = top left); a change fires onValueChanged.
        public Vector2 normalizedPosition
        {
            get => position;
            set
            {
                var v = value;
                if (v == position) return;
                position = v;
                onValueChanged.Invoke(position);
            }
        }
        public float verticalNormalizedPosition { get => position.y; set => normalizedPosition = new Vector2(position.x, value); }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
    }
}
