// Stand-in for Unity's UnityEngine.UI.ScrollRect: holds its content and viewport; the game moves
// the content itself, and nothing scrolls on its own.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;

        protected ScrollRect() { }

        public RectTransform content => m_Content;

        public RectTransform viewport => m_Viewport;
    }
}
