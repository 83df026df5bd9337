namespace DRIVE.Utils.UI {
    using Sirenix.OdinInspector;
    using TMPro;
    using UnityEngine;

    public static class TextAligner {
        public const float Alpha = 10 * Mathf.Deg2Rad;

        public static void GetAlignedVersionOfText(this TextMeshProUGUI textContainer) {
            var tmRect = textContainer.GetComponent<RectTransform>().rect;
            var tmWidth = (int)tmRect.size.x;
            var tmHeight = (int)tmRect.size.y;

            var text = textContainer.text;
            var totalLines = textContainer.textInfo.lineCount;
            var vOffset = (int)(tmHeight / totalLines * Mathf.Tan(Alpha));
            // The width step simplifies to vOffset / width, so each lower line loses that fraction
            // of its width.
            var widthStep = 1F - (float)(tmWidth - vOffset) / (float)tmWidth;

            var lineStarts = new int[totalLines];
            var lineEnds = new int[totalLines];
            
            // With rich text off, tags count as visible characters, so the character indices read
            // below match positions in the raw text string.
            textContainer.richText = false; 
            textContainer.ForceMeshUpdate();
            for (var i = 0; i < totalLines; i++) {
                lineStarts[i] = textContainer.textInfo.lineInfo[i].firstCharacterIndex;
                lineEnds[i] = textContainer.textInfo.lineInfo[i].lastCharacterIndex;
            }

            
            // Lines are processed from last to first, and each line's end insert comes before its
            // start insert, so no insertion shifts an index that is still to be used.
            for (var i = totalLines - 1; i >= 0; i--) {
                text = text.Insert(lineEnds[i], TextWidth(1F - widthStep * i));
                text = text.Insert(lineStarts[i], HOffset(vOffset * (totalLines - i)));
            } 

            textContainer.text = text;
            textContainer.richText = true;
            textContainer.ForceMeshUpdate();
        }

        static string HOffset(int pxAmount) {
            return $"<space={pxAmount}>";
        }

        static string TextWidth(float widthFraction) {
            // The percentage is truncated, so 0.9733 becomes 97%.
            return $"<width={(int)(widthFraction * 100F)}%>";
        }
    }
}
