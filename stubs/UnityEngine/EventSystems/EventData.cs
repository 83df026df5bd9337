// Stand-in for Unity's UnityEngine.EventSystems event data (BaseEventData, PointerEventData) and
// RaycastResult: plain holders of the values the senders set.
namespace UnityEngine.EventSystems
{
    public abstract partial class AbstractEventData
    {
    }

    public partial class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public partial class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>The pointer's position on the screen.</summary>
        public Vector2 position { get; set; }

        /// <summary>The button that sent the event; the left one unless set.</summary>
        public InputButton button { get; set; }
    }

    public partial struct RaycastResult
    {
        /// <summary>The object hit.</summary>
        public GameObject gameObject { get; set; }
    }
}
