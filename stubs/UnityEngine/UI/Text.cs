// Stand-in for Unity's UnityEngine.UI.Text (the legacy text): holds the text set on it; nothing
// is drawn.
namespace UnityEngine.UI
{
    public partial class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";

        protected Text() { }

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }
}
