/*
 * A ScriptableObject asset listing template entries, each pairing a hardware definition with a
 * glyph map. The array starts empty rather than null, so code reading TemplateMaps on a fresh
 * asset gets zero entries.
 */
using DRIVE.UI.Navigation.Glyphs.Core.Enums;
using UnityEngine;

namespace DRIVE.UI.Navigation.Glyphs.Core
{
    [CreateAssetMenu(menuName = "Rewired Glyphs/Glyph Collection")]
    public class GlyphCollection : ScriptableObject
    {
        [System.Serializable]
        public class TemplateEntry
        {
            [Tooltip("Use this entry's glyphMap for a user that is querying for a template glyph with this HardwareDefinition.")]
            public HardwareDefinition hardwareDefinition;
            public GlyphMap glyphMap;
        }

        public TemplateEntry[] TemplateMaps => templateMaps;

        [Space]
        [Tooltip("Maps that associate glyphs with action ids of controller templates.")]
        [SerializeField]
        private TemplateEntry[] templateMaps = new TemplateEntry[0];
    }
}
