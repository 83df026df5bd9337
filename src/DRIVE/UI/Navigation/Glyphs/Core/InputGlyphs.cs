using System;
using System.Linq;
using DRIVE.Utils;
using Rewired;

namespace DRIVE.UI.Navigation.Glyphs.Core
{
    /// <summary>
    /// Finds the glyph that shows an action: the element of the controller that the first player's
    /// maps bind to it, drawn with the sprite that the glyph collection holds for that controller's
    /// kind. An element without a sprite gets a glyph that carries only its name, which the
    /// buttons show on a key cap; an action without a binding gets an empty one.
    /// </summary>
    public static class InputGlyphs
    {
        /// <summary>
        /// Raised when the shown glyphs may have changed (another kind of controller was used).
        /// </summary>
        public static event Action RebuildGlyphs;

        /// <summary>
        /// The glyph on the controller the player used last.
        /// </summary>
        public static Glyph GetCurrentGlyph(int actionId, AxisRange axisRange)
        {
            return GetGlyph(MonoBehaviourSingleton<RewiredGlyphManager>.Get.CurrentController, actionId, axisRange);
        }

        public static Glyph GetGlyph(Controller controller, int actionId, AxisRange axisRange)
        {
            var player = ReInput.players.GetPlayer(0);
            if (controller == null || player == null || actionId < 0)
            {
                return new Glyph(string.Empty);
            }

            // Disabled maps count too: a screen shows its buttons' bindings whatever the game mode.
            var elementMaps = player.controllers.maps.ElementMapsWithAction(controller, actionId, false).ToList();
            var elementMap = elementMaps.FirstOrDefault(map => map.ShowInField(axisRange)) ?? elementMaps.FirstOrDefault();
            if (elementMap == null)
            {
                return new Glyph(string.Empty);
            }

            var elementName = elementMap.elementIdentifierName;
            var glyph = MonoBehaviourSingleton<RewiredGlyphManager>.Get.FindGlyph(controller, elementName);
            return glyph ?? new Glyph(elementName);
        }

        internal static void Rebuild()
        {
            RebuildGlyphs?.Invoke();
        }
    }
}
