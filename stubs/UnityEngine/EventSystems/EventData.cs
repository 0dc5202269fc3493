// Stand-in for UnityEngine.EventSystems.BaseEventData and PointerEventData (headless engine stub).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        internal readonly EventSystem eventSystem;
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
    }

    /// <summary>
    /// Unlike Unity's, holds only scrollDelta.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 scrollDelta { get; set; }
    }
}
