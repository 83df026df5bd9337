// Stand-in for TextMesh Pro's TMPro.TMP_InputField: holds the text typed or set; no keyboard
// input reaches it here.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";

        protected TMP_InputField() { }

        /// <summary>Null is stored as an empty text.</summary>
        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }
}
