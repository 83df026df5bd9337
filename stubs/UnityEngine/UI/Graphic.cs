// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: the base of the drawn UI
// elements. It holds its colour; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        protected Graphic() { }

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract partial class MaskableGraphic : Graphic
    {
        protected MaskableGraphic() { }
    }
}
