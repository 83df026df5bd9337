// Stand-in for TextMesh Pro's TMPro.TMP_Text and TextMeshProUGUI: the text components hold their
// text and settings. No glyph is laid out; textInfo splits the shown characters into lines at
// each line feed, rich text tags left out when rich text is on.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract partial class TMP_Text : MaskableGraphic
    {
        private static readonly Regex richTextTag = new Regex("<[^<>]+>");

        [SerializeField] protected string m_text = "";
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] private Vector4 m_margin;

        [System.NonSerialized] private TMP_TextInfo info;
        [System.NonSerialized] private string infoText;
        [System.NonSerialized] private bool infoRichText;

        protected TMP_Text() { }

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }

        public bool richText
        {
            get => m_isRichText;
            set => m_isRichText = value;
        }

        public virtual Vector4 margin
        {
            get => m_margin;
            set => m_margin = value;
        }

        /// <summary>The lines and characters of the text as it was last laid out; it is laid out
        /// again when read after the text or rich text setting changed.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (info == null || !ReferenceEquals(infoText, m_text) || infoRichText != m_isRichText) ForceMeshUpdate();
                return info;
            }
        }

        /// <summary>Lays the text out now: recomputes textInfo.</summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            infoText = m_text;
            infoRichText = m_isRichText;
            var shown = m_text ?? "";
            if (m_isRichText) shown = richTextTag.Replace(shown, "");

            var lines = new List<TMP_LineInfo>();
            var start = 0;
            while (start < shown.Length)
            {
                var feed = shown.IndexOf('\n', start);
                var last = feed < 0 ? shown.Length - 1 : feed;
                lines.Add(new TMP_LineInfo
                {
                    firstCharacterIndex = start,
                    lastCharacterIndex = last,
                });
                start = last + 1;
            }

            info ??= new TMP_TextInfo();
            info.lineCount = lines.Count;
            info.lineInfo = lines.ToArray();
        }
    }

    /// <summary>The layout of a text: its line count and each line's extent.</summary>
    public partial class TMP_TextInfo
    {
        public int lineCount;
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
    }

    /// <summary>One laid-out line: the indices of its first and last characters (a line feed
    /// belongs to the line it ends).</summary>
    public partial struct TMP_LineInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
    }

    public partial class TextMeshProUGUI : TMP_Text
    {
        protected TextMeshProUGUI() { }
    }
}
