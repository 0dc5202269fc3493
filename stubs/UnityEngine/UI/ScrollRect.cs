// Stand-in for UnityEngine.UI.ScrollRect (headless engine stub): holds the normalized scroll position and the
// content that a drag moves (raising onValueChanged); no layout or bounds.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        float m_VerticalNormalizedPosition = 1f;
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content;
        public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>Device helper: the user drags the content by delta pixels (the event's value holds only the vertical position).</summary>
        public void Drag(Vector2 delta)
        {
            EventSystem.Execute<IBeginDragHandler>(gameObject, h => h.OnBeginDrag(new PointerEventData(EventSystem.current)));
            Move(delta);
        }

        /// <summary>Device helper: the user scrolls the wheel over it, which moves the content by delta pixels.</summary>
        public void Scroll(Vector2 delta)
        {
            EventSystem.Execute<IScrollHandler>(gameObject, h => h.OnScroll(new PointerEventData(EventSystem.current) { scrollDelta = delta }));
            Move(delta);
        }

        void Move(Vector2 delta)
        {
            content.position += new Vector3(delta.x, delta.y, 0f);
            m_OnValueChanged.Invoke(new Vector2(0f, m_VerticalNormalizedPosition));
        }
    }
}
