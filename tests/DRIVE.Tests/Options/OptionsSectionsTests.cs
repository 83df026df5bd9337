/*
 * Changes the options window's settings through its arrow buttons and sliders, then checks three
 * places: the PlayerPrefs key written at once, the value shown when the window is reopened, and
 * the engine state (locale, audio mixers, screen, quality settings) after a quit and a new start.
 * OpenSection, Back and Reopen move through the window by UI paths. NextStart quits and starts
 * again over the same saves without opening the window, so the asserts after it show what the
 * start itself applied. Shown, Value and Decibels read a slider's label, a slider's value and a
 * mixer parameter; Mixer reaches the settings content's private mixer fields by reflection.
 */
using DRIVE.Managers;
using DRIVE.Start;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Options;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace DRIVE.Tests.Options
{
    /// <summary>The options window's sections: what the player changes is saved under its key,
    /// shown again when the window opens again, and applied again at the next start.</summary>
    public class OptionsSectionsTests : EngineTest
    {
        /// <summary>
        /// Section buttons are named after the section, so "audio" presses
        /// OptionsWindow/canvasObject/audioButton.
        /// </summary>
        private static void OpenSection(string section) => GameStart.Press("OptionsWindow/canvasObject/" + section + "Button");

        /// <summary>
        /// Inside a section the first press returns to that section's button; a second press closes
        /// the window.
        /// </summary>
        private static void Back() => GameStart.Press("TopBar/eastButton/button");

        private static void Reopen()
        {
            Back();
            Assert.False(OptionsWindow.Get.Visible);
            // OpenSettings waits for the main menu, so the close must have taken the game back
            // there.
            OptionsScene.OpenSettings();
        }

        private static void NextStart()
        {
            GameStart.Quit();
            OptionsScene.Start();
        }

        private static string Shown(string slider) => Boot.Find(slider + "/valueText").GetComponent<TMP_Text>().text;

        private static float Value(string slider) => Boot.Find(slider).GetComponent<OptionSlider>().slider.value;

        private static float Decibels(AudioMixer mixer, string group)
        {
            // GetFloat returns false when the mixer has no exposed parameter of that name, so a
            // wrong name fails here instead of reading 0.
            Assert.True(mixer.GetFloat(group, out var value));
            return value;
        }

        [Fact]
        public void GameSettingsAreSavedAndShownAgainAtTheNextStart()
        {
            OptionsScene.OpenFromMainMenu();
            Assert.True(OptionsScene.Content<GameSettingsContent>().gameObject.activeSelf);
            // Subtitles start on, so one left press turns them off.
            Assert.Equal("settings.option.on", Shown("subtitlesSlider"));

            var language = LocalizationSettings.SelectedLocale;
            GameStart.Press("game/languageSlider/leftArrowButton");
            GameStart.Press("subtitlesSlider/leftArrowButton");
            GameStart.Press("transmissionSlider/rightArrowButton");
            // The slider is set directly; 15 on the slider is stored as 1.5, a tenth.
            Boot.Find("sensitivitySlider").GetComponent<Slider>().value = 15;

            var chosen = LocalizationSettings.SelectedLocale;
            Assert.NotEqual(language, chosen);
            // The language is stored as the chosen locale's index in the available locales list.
            Assert.Equal(LocalizationSettings.AvailableLocales.Locales.IndexOf(chosen), PlayerPrefs.GetInt("settings:language"));
            Assert.Equal(0, PlayerPrefs.GetInt("settings:subtitles"));
            Assert.Equal(1, PlayerPrefs.GetInt("settings:carTransmission"));
            Assert.Equal(1.5f, PlayerPrefs.GetFloat("settings:steerSensitivity"), 3);

            NextStart();
            OptionsScene.OpenSettings();
            Assert.Equal(chosen.Identifier.Code, LocalizationSettings.SelectedLocale.Identifier.Code);
            Assert.Equal("settings.option.off", Shown("subtitlesSlider"));
            // After the restart both the label and the slider's own value show the saved choice.
            Assert.Equal(0, Value("subtitlesSlider"));
            Assert.Equal(1, Value("transmissionSlider"));
            Assert.Equal(15, Boot.Find("sensitivitySlider").GetComponent<Slider>().value, 3);
        }

        [Fact]
        public void VolumesAreSavedShownAgainAndSetOnTheMixersAtTheNextStart()
        {
            OptionsScene.OpenFromMainMenu();
            OpenSection("audio");
            Boot.Find("masterSlider").GetComponent<Slider>().value = 50;
            Boot.Find("musicSlider").GetComponent<Slider>().value = 10;

            var audio = OptionsScene.Content<AudioSettingsContent>();
            Assert.Equal(50f, PlayerPrefs.GetFloat("settings:masterAudio"));
            // The expected decibels follow 20·log10(slider/100): 50 gives -6.02 dB, and the music
            // slider's 10 gives -20 dB.
            Assert.Equal(-6.02f, Decibels(Mixer(audio, "mixer"), "masterMixer"), 2);

            Reopen();
            OpenSection("audio");
            Assert.Equal("50", Boot.Find("masterSlider/valueText").GetComponent<TMP_Text>().text);

            NextStart();
            audio = OptionsScene.Content<AudioSettingsContent>();
            // After the start the mixers are read by the sound manager's group names; sfx was
            // never moved and sits at 0 dB, which is 20·log10(1).
            Assert.Equal(-6.02f, Decibels(Mixer(audio, "mixer"), SoundManager.Get.masterMixer.name), 2);
            Assert.Equal(-20f, Decibels(Mixer(audio, "mixer"), SoundManager.Get.musicMixer.name), 2);
            Assert.Equal(0f, Decibels(Mixer(audio, "mixer"), SoundManager.Get.sfxMixer.name), 2);
            // The car's sounds go to their own mixers, at the car's volume times the master's.
            Assert.Equal(-6.02f, Decibels(Mixer(audio, "carMixer"), SoundManager.Get.carMixer.name), 2);
        }

        /// <summary>
        /// The mixers are private instance fields of the audio settings content, so reflection
        /// reads them; if a field is renamed, GetField returns null and the call fails.
        /// </summary>
        private static AudioMixer Mixer(AudioSettingsContent audio, string field)
            => (AudioMixer)typeof(AudioSettingsContent).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(audio);

        [Fact]
        public void DisplayModeIsSavedShownAgainAndAppliedAtTheNextStart()
        {
            OptionsScene.OpenFromMainMenu();
            OpenSection("display");
            Assert.Equal("1920x1080", Shown("resolutionsSlider"));
            Assert.Equal("60Hz", Shown("refreshRateSlider"));
            Assert.Equal("settings.option.fullscreen", Shown("fullscreenModeSlider"));

            GameStart.Press("refreshRateSlider/leftArrowButton");
            // The rate takes effect as soon as the arrow is pressed, before any restart.
            Assert.Equal(50, Screen.currentResolution.refreshRate);
            // Another resolution offers its own rates: the rate goes back to one of them.
            GameStart.Press("resolutionsSlider/leftArrowButton");
            GameStart.Press("fullscreenModeSlider/rightArrowButton");
            Assert.Equal((1600, 900, 60), (Screen.width, Screen.height, Screen.currentResolution.refreshRate));
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            // The resolution is saved as index 1 and the mode as the FullScreenMode enum's value.
            Assert.Equal(1, PlayerPrefs.GetInt("settings:resolution"));
            Assert.Equal((int)FullScreenMode.Windowed, PlayerPrefs.GetInt("settings:fullscreenMode"));

            Reopen();
            OpenSection("display");
            Assert.Equal("1600x900", Shown("resolutionsSlider"));
            Assert.Equal("60Hz", Shown("refreshRateSlider"));
            Assert.Equal("settings.option.windowed", Shown("fullscreenModeSlider"));

            NextStart();
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            Assert.Equal((1600, 900), (Screen.width, Screen.height));
        }

        [Fact]
        public void QualitySettingsAreSavedShownAgainAndAppliedAtTheNextStart()
        {
            OptionsScene.OpenFromMainMenu();
            OpenSection("quality");
            // Level 2 is the starting quality level; each left press below moves one option down a
            // step.
            Assert.Equal(2, QualitySettings.GetQualityLevel());

            GameStart.Press("qualitySlider/leftArrowButton");
            GameStart.Press("shadowsSlider/leftArrowButton");
            GameStart.Press("textureResolutionSlider/leftArrowButton");
            GameStart.Press("vsyncSlider/leftArrowButton");

            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Equal(1, PlayerPrefs.GetInt("settings:quality"));
            // The key holds 3 while QualitySettings reports ShadowResolution.High, whose enum
            // value is 2, so the stored number is the option's own and not the enum's.
            Assert.Equal(3, PlayerPrefs.GetInt("settings:shadows"));
            Assert.Equal(ShadowResolution.High, QualitySettings.shadowResolution);
            // Texture resolution 1 shows as half: a global mipmap limit of 1 skips the top mip
            // level, which halves textures.
            Assert.Equal(1, PlayerPrefs.GetInt("settings:textureResolution"));
            Assert.Equal(0, QualitySettings.vSyncCount);

            Reopen();
            OpenSection("quality");
            Assert.Equal("settings.option.quality.medium", Shown("qualitySlider"));
            Assert.Equal("settings.option.high", Shown("shadowsSlider"));
            Assert.Equal("settings.option.half", Shown("textureResolutionSlider"));

            NextStart();
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Equal(ShadowResolution.High, QualitySettings.shadowResolution);
            Assert.Equal(90f, QualitySettings.shadowDistance);
            Assert.Equal(1, QualitySettings.globalTextureMipmapLimit);
            Assert.Equal(0, QualitySettings.vSyncCount);
        }

        [Fact]
        public void BackFromInsideASectionFirstReturnsToItsButtonAndTheSectionIsKeptForTheNextOpen()
        {
            OptionsScene.OpenFromMainMenu();
            OpenSection("audio");
            // A control inside the section is selected so the first back has something to leave.
            EventSystem.current.SetSelectedGameObject(Boot.Find("masterSlider"));

            Back();
            Assert.True(OptionsWindow.Get.Visible);
            // The first back keeps the window open and moves the selection to the audio section's
            // button.
            Assert.Same(Boot.Find("OptionsWindow/canvasObject/audioButton"), EventSystem.current.currentSelectedGameObject);

            Back();
            Assert.False(OptionsWindow.Get.Visible);

            OptionsScene.OpenSettings();
            // Reopening shows the last section used, not the game section the window first opens
            // on.
            Assert.True(OptionsScene.Content<AudioSettingsContent>().gameObject.activeSelf);
            Assert.False(OptionsScene.Content<GameSettingsContent>().gameObject.activeSelf);
        }

        [Fact]
        public void CarVolumeIsTheCarsTimesTheMastersAndSilenceIsTheMixersFloor()
        {
            OptionsScene.OpenFromMainMenu();
            OpenSection("audio");
            var audio = OptionsScene.Content<AudioSettingsContent>();

            Boot.Find("masterSlider").GetComponent<Slider>().value = 50;
            Boot.Find("carSlider").GetComponent<Slider>().value = 80;
            Boot.Find("sfxSlider").GetComponent<Slider>().value = 0;

            // 50% master times 80% car is 0.4 of full, and 20·log10(0.4) ≈ -7.96 dB; the car's
            // wind mixer follows the same product.
            Assert.Equal(-7.96f, Decibels(Mixer(audio, "carMixer"), SoundManager.Get.carMixer.name), 2);
            Assert.Equal(-7.96f, Decibels(Mixer(audio, "carWindMixer"), SoundManager.Get.carWindMixer.name), 2);
            Assert.Equal(80f, PlayerPrefs.GetFloat("settings:carAudio"));
            // Zero has no logarithm; silence is expected at -80 dB, the floor named in the test's
            // title.
            Assert.Equal(-80f, Decibels(Mixer(audio, "mixer"), SoundManager.Get.sfxMixer.name), 2);
        }

        [Fact]
        public void AQualityLevelKeepsTheChosenVSyncAndLocksTheEffectsItCannotShow()
        {
            OptionsScene.OpenFromMainMenu();
            OpenSection("quality");
            // Vsync is turned off first, so the later check shows the quality change kept it at 0.
            GameStart.Press("vsyncSlider/leftArrowButton");
            Assert.True(Boot.Find("volumetricSlider").GetComponent<OptionSlider>().slider.interactable);

            GameStart.Press("qualitySlider/leftArrowButton");
            GameStart.Press("qualitySlider/leftArrowButton");

            // Two left presses take the level from 2 to 0, where the volumetric and motion blur
            // sliders are locked.
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.False(Boot.Find("volumetricSlider").GetComponent<OptionSlider>().slider.interactable);
            Assert.False(Boot.Find("motionBlurSlider").GetComponent<OptionSlider>().slider.interactable);
        }
    }
}
