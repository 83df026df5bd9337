// Stand-in for Unity's UnityEngine.UI.RawImage: holds the texture set on it; nothing is drawn.
namespace UnityEngine.UI
{
    public partial class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        protected RawImage() { }

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }
    }
}
