// Stand-in for UnityEngine.EventSystems.EventTrigger (headless engine stub): inspector-wired entries, called when the
// device raises their pointer event on the trigger's object.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// There are only three types, numbered from zero, so their values differ from Unity's
    /// EventTriggerType, where PointerEnter is zero and PointerDown is two.
    /// </summary>
    public enum EventTriggerType { PointerDown, Scroll, BeginDrag }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IScrollHandler, IBeginDragHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Raise(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers)
                if (entry.eventID == id) entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) { Raise(EventTriggerType.PointerDown, eventData); }
        public virtual void OnScroll(PointerEventData eventData) { Raise(EventTriggerType.Scroll, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Raise(EventTriggerType.BeginDrag, eventData); }
    }
}
