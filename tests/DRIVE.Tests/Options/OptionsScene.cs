using System;
using System.Collections.Generic;
using System.Reflection;
using DRIVE.Metagame;
using DRIVE.Metagame.Core;
using DRIVE.PhotoMode.Utils;
using DRIVE.Start;
using DRIVE.UI.Core;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Options;
using DRIVE.UI.Windows.Options.Remapping;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace DRIVE.Tests.Options
{
    /// <summary>
    /// The options window's part of the boot scene, made as its scene holds it (the repo holds no
    /// scenes): under the window's canvas a button and a content per section (game, audio,
    /// display, quality, controls), each content's widgets as the inspector's placeholders, the
    /// option lists that the inspector wires to the contents' methods, and the actions the
    /// controls page lists for the keyboard. Then the game starts over it.
    /// </summary>
    internal static class OptionsScene
    {
        /// <summary>The actions the controls page lists for the keyboard, one row each.</summary>
        public static readonly (string action, AxisRange range)[] KeyboardRows =
        {
            ("Acceleration", AxisRange.Positive),
            ("Brakes", AxisRange.Positive),
            ("Steering", AxisRange.Negative),
            ("Steering", AxisRange.Positive),
            ("Handbrake", AxisRange.Positive),
        };

        /// <summary>Starts the game (the boot scene with the options window's objects) as a
        /// player whom Steam launched (the boot's login reaches Steam as the scene wakes), and
        /// runs until the managers are initialized; again is the next start over the same
        /// saves.</summary>
        public static void Start(string steamUser = "Player One")
        {
            Environment.SetEnvironmentVariable(ContentDatabase.ContentPathVariable, GameStart.RepoContent);
            GameStart.LoadBootScene(steamUser);
            Build(OptionsWindow.Get);
            if (!EngineLoop.RunUntil(() => MetaFlow.ManagersInitialized, 600))
            {
                throw new TimeoutException("MetaFlow did not finish initializing the managers.");
            }
        }

        /// <summary>Starts the game and goes from the welcome popup to the main menu, then opens
        /// the settings.</summary>
        public static void OpenFromMainMenu(string steamUser = "Player One")
        {
            Start(steamUser);
            if (EngineLoop.RunUntil(() => WelcomePopup.Get.Visible || HomeWindow.Get.Visible) && WelcomePopup.Get.Visible)
            {
                GameStart.Press("WelcomePopup/backButton");
            }
            OpenSettings();
        }

        /// <summary>Presses the main menu's settings button once the main menu shows.</summary>
        public static void OpenSettings()
        {
            if (!EngineLoop.RunUntil(() => HomeWindow.Get.Visible && Insta.Get<DRIVE.Metagame.Core.Controller>().currentEventLoop.LoopName == "Home Window"))
            {
                throw new TimeoutException("No main menu.");
            }
            GameStart.Press("HomeWindow/settingsButton");
            if (!OptionsWindow.Get.Visible) throw new InvalidOperationException("The options window did not open.");
        }

        public static T Content<T>() where T : SettingsContent
            => OptionsWindow.Get.GetComponentInChildren<T>(true);

        private static void Build(OptionsWindow window)
        {
            var canvas = window.GetComponent<UIWindow>().canvasObject.transform;
            var sections = new List<OptionsWindow.OptionSection>
            {
                Section(canvas, "game", typeof(GameSettingsContent)),
                Section(canvas, "audio", typeof(AudioSettingsContent)),
                Section(canvas, "display", typeof(DisplaySettingsContent)),
                Section(canvas, "quality", typeof(QualitySettingsContent)),
                Section(canvas, "controls", typeof(ControlsSettingsContent)),
            };
            typeof(OptionsWindow).GetField("sections", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(window, sections);

            var game = (GameSettingsContent)sections[0].content;
            Toggle(game, "subtitlesSlider", game.UpdateSubtitles);
            Toggle(game, "ghostSlider", game.UpdateGhost);
            Toggle(game, "followCamSlider", game.UpdateFollowCam);
            Toggle(game, "cinematicModeSlider", game.UpdateCinematicMode);
            Toggle(game, "transmissionSlider", game.UpdateTransmission);
            ValueSlider(game, "sensitivitySlider");

            var audio = (AudioSettingsContent)sections[1].content;
            foreach (var slider in new[] { "masterSlider", "carSlider", "musicSlider", "sfxSlider", "voiceOverSlider" })
            {
                ValueSlider(audio, slider);
            }

            var display = (DisplaySettingsContent)sections[2].content;
            Choice(display, "fullscreenModeSlider", display.UpdateFullscreenMode, "exclusive", "fullscreen", "windowed");

            var quality = (QualitySettingsContent)sections[3].content;
            Choice(quality, "vsyncSlider", quality.UpdateVSync, "off", "on");
            Toggle(quality, "volumetricSlider", quality.UpdateVolumetric);
            Toggle(quality, "motionBlurSlider", quality.UpdateMotionBlur);
            Choice(quality, "textureQualitySlider", quality.UpdateTextureQuality, "low", "medium", "high");
            Choice(quality, "textureResolutionSlider", quality.UpdateTextureResolution, "quarter", "half", "full");
            Choice(quality, "shadowsSlider", quality.UpdateShadows, "off", "low", "medium", "high", "ultra");

            var controls = (ControlsSettingsContent)sections[4].content;
            var remapping = Field<ControlRemapping>(controls, "controlRemapping");
            var keyboard = new ControllerConfig { controllerType = ControllerType.Keyboard };
            foreach (var (action, range) in KeyboardRows)
            {
                keyboard.mapDefinitions.Add(new MapDefinition { action = action, actionRange = range });
            }
            Field<List<ControllerConfig>>(remapping, "controllerConfig").Add(keyboard);
        }

        private static OptionsWindow.OptionSection Section(Transform canvas, string name, Type contentType)
        {
            var button = new GameObject(name + "Button", typeof(RectTransform));
            button.transform.SetParent(canvas, false);
            var content = new GameObject(name, typeof(RectTransform));
            content.transform.SetParent(canvas, false);
            var section = new OptionsWindow.OptionSection
            {
                button = button.AddComponent<Button>(),
                content = (SettingsContent)content.AddComponent(contentType),
            };
            Inspector.FillHierarchy(button);
            Inspector.FillHierarchy(content);
            return section;
        }

        /// <summary>An off/on slider whose options call the content's method with false and true.</summary>
        private static void Toggle(SettingsContent content, string field, Action<bool> update)
        {
            Field<OptionSlider>(content, field).options = new[]
            {
                Option("settings.option.off", () => update(false)),
                Option("settings.option.on", () => update(true)),
            };
        }

        /// <summary>A slider whose options call the content's method with their index.</summary>
        private static void Choice(SettingsContent content, string field, Action<int> update, params string[] titles)
        {
            var options = new TextSlider.Option[titles.Length];
            for (var i = 0; i < titles.Length; i++)
            {
                var index = i;
                options[i] = Option("settings.option." + titles[i], () => update(index));
            }
            Field<OptionSlider>(content, field).options = options;
        }

        private static TextSlider.Option Option(string title, UnityAction call)
        {
            var option = new TextSlider.Option { optionTitle = title, optionEvent = new UnityEvent() };
            option.optionEvent.AddListener(call);
            return option;
        }

        /// <summary>A value slider's object carries its Slider, which its Awake takes.</summary>
        private static void ValueSlider(SettingsContent content, string field)
        {
            Field<OptionValueSlider>(content, field).gameObject.AddComponent<Slider>();
        }

        private static T Field<T>(object owner, string name)
        {
            var field = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic
                                                       | BindingFlags.Public);
            return (T)field.GetValue(owner);
        }
    }
}
