/*
 * A serializable record that ties an element id to a base sprite and optional per-direction
 * sprites; GetSprite chooses one for an AxisRange.
 */
using Rewired;
using UnityEngine;

namespace DRIVE.UI.Navigation.Glyphs.Core
{
    [System.Serializable]
    public class Glyph
    {
        /// <summary>
        /// Buttons show this text on their fallback key caps when no sprite is found.
        /// </summary>
        public string ID => elementId;

        [SerializeField]
        private string elementId;
        [SerializeField]
        private Sprite sprite;
        [SerializeField]
        private Sprite positiveSprite;
        [SerializeField]
        private Sprite negativeSprite;

        public Sprite GetSprite(AxisRange axis)
        {
            // Direction sprites fall back to the base sprite. A glyph with only sprite set returns
            // it for Full, Positive and Negative alike, and any other range also gets the base
            // sprite.
            return axis switch
                   {
                           AxisRange.Full        => sprite,
                           AxisRange.Positive    => positiveSprite != null ? positiveSprite : sprite,
                           AxisRange.Negative    => negativeSprite != null ? negativeSprite : sprite,
                           _                     => sprite,
                   };
        }

        public Glyph(string elementId, Sprite sprite, Sprite positiveSprite, Sprite negativeSprite)
        {
            this.elementId = elementId;
            this.sprite = sprite;
            this.positiveSprite = positiveSprite;
            this.negativeSprite = negativeSprite;
        }

        /// <summary>
        /// Leaves both direction sprites empty, like the constructor below, so GetSprite always
        /// returns sprite.
        /// </summary>
        public Glyph(int inputID, string elementId, Sprite sprite)
        {
            this.elementId = elementId;
            this.sprite = sprite;
            this.positiveSprite = null;
            this.negativeSprite = null;
        }

        public Glyph(string elementId, Sprite sprite = null)
        {
            this.elementId = elementId;
            this.sprite = sprite;
            this.positiveSprite = null;
            this.negativeSprite = null;
        }
    }
}
