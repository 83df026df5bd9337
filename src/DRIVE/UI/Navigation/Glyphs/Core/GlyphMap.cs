/*
 * An asset holding a list of glyphs, which CreateDictionary turns into a lookup by element ID.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRIVE.UI.Navigation.Glyphs.Core
{
    [CreateAssetMenu(menuName = "Rewired Glyphs/Glyph Map")]
    public class GlyphMap : ScriptableObject
    {
        [SerializeField]
        private Glyph[] glyphs = new Glyph[0];
        
        public Dictionary<string, Glyph> CreateDictionary()
        {
            // Builds a new dictionary on each call; a duplicate ID throws ArgumentException, so
            // IDs within one map must be unique.
            return glyphs.ToDictionary<Glyph, string>(current => current.ID);
        }
    }
}
