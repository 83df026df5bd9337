using System;
using System.Collections.Generic;
using DRIVE.UI.Navigation.Glyphs.Core.Enums;
using DRIVE.Utils;
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine;

namespace DRIVE.UI.Navigation.Glyphs.Core
{
    /// <summary>
    /// Follows the controller the player uses, so that screens can show its glyphs and move the
    /// selection for it, and switches the first player's input maps between the menus, the race
    /// and the photo mode.
    /// </summary>
    public class RewiredGlyphManager : MonoBehaviourSingleton<RewiredGlyphManager>
    {
        public enum Mode
        {
            Menu,
            Gameplay,
            PhotoMode,
        }

        // The map categories of the Rewired Input Manager (RewiredConstants.Category).
        private const string GameplayCategory = "Default";
        private const string MenuCategory = "UI";
        private const string PhotoModeCategory = "PhotoMode";

        /// <summary>
        /// Raised when the player switches to another kind of controller (keyboard, mouse, a pad).
        /// </summary>
        public static event Action ControllerChanged;

        [SerializeField]
        private GlyphCollection glyphCollection;

        [SerializeField]
        private RewiredStandaloneInputModule inputModule;

        private Dictionary<HardwareDefinition, Dictionary<string, Glyph>> glyphMaps;
        private HardwareDefinition lastHardware = HardwareDefinition.Undefined;

        /// <summary>
        /// The Rewired input module of the UI's event system.
        /// </summary>
        public RewiredStandaloneInputModule InputModule
        {
            get
            {
                if (inputModule == null)
                {
                    inputModule = FindObjectOfType<RewiredStandaloneInputModule>();
                }

                return inputModule;
            }
        }

        /// <summary>
        /// The controller used last, or the keyboard while none has been used.
        /// </summary>
        public Controller CurrentController =>
            ReInput.controllers.GetLastActiveController() ?? ReInput.controllers.GetController(ControllerType.Keyboard, 0);

        public HardwareDefinition GetLastActiveController()
        {
            return GetHardwareDefinition(ReInput.controllers.GetLastActiveController());
        }

        /// <summary>
        /// Turns on the input maps of the mode and off those of the others.
        /// </summary>
        public void ChangeGameMode(Mode mode)
        {
            var maps = ReInput.players.GetPlayer(0).controllers.maps;

            maps.SetMapsEnabled(mode == Mode.Gameplay, GameplayCategory);
            maps.SetMapsEnabled(mode == Mode.Menu, MenuCategory);
            maps.SetMapsEnabled(mode == Mode.PhotoMode, PhotoModeCategory);
        }

        private void Update()
        {
            if (!ReInput.isReady) return;

            var hardware = GetLastActiveController();
            if (hardware == lastHardware) return;

            lastHardware = hardware;
            InputGlyphs.Rebuild();
            ControllerChanged?.Invoke();
        }

        /// <summary>
        /// The glyph that the collection holds for that element of that kind of controller, or
        /// null.
        /// </summary>
        internal Glyph FindGlyph(Controller controller, string elementName)
        {
            if (glyphMaps == null)
            {
                BuildGlyphMaps();
            }

            if (elementName == null || !glyphMaps.TryGetValue(GetHardwareDefinition(controller), out var glyphs))
            {
                return null;
            }

            return glyphs.TryGetValue(elementName, out var glyph) ? glyph : null;
        }

        private void BuildGlyphMaps()
        {
            glyphMaps = new Dictionary<HardwareDefinition, Dictionary<string, Glyph>>();
            if (glyphCollection == null) return;

            foreach (var entry in glyphCollection.TemplateMaps)
            {
                if (entry?.glyphMap == null || glyphMaps.ContainsKey(entry.hardwareDefinition)) continue;

                glyphMaps[entry.hardwareDefinition] = entry.glyphMap.CreateDictionary();
            }
        }

        private static HardwareDefinition GetHardwareDefinition(Controller controller)
        {
            if (controller == null) return HardwareDefinition.Undefined;

            switch (controller.type)
            {
                case ControllerType.Keyboard:
                    return HardwareDefinition.Keyboard;
                case ControllerType.Mouse:
                    return HardwareDefinition.Mouse;
            }

            return HardwareDefinition.Gamepad;
        }
    }
}
