/*
 * Follows a first boot from the boot scene through the loading window and the welcome popup to the
 * main menu. It then quits and boots again to check that the second run skips the welcome and
 * keeps the chosen language. The MetaFlow.ManagersInitialized checks fix the order: the managers
 * are not ready while loading shows, and they are ready by the time the welcome popup appears.
 */
using DRIVE.Managers;
using DRIVE.Metagame;
using DRIVE.Start;
using DRIVE.UI.Windows;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Menu
{
    public class StartTests : EngineTest
    {
        [Fact]
        public void FirstStartLoadsThenWelcomesThenShowsTheMainMenuAndASecondStartGoesStraightThere()
        {
            GameStart.LoadBootScene();
            // LoadingWindow.Get is null-checked because the window may not exist until the boot
            // scene has loaded it.
            Assert.True(EngineLoop.RunUntil(() => LoadingWindow.Get != null && LoadingWindow.Get.Visible));
            Assert.False(MetaFlow.ManagersInitialized);

            Assert.True(EngineLoop.RunUntil(() => WelcomePopup.Get.Visible));
            Assert.True(MetaFlow.ManagersInitialized);
            Assert.False(LoadingWindow.Get.Visible);

            var english = LocalizationSettings.SelectedLocale;
            Assert.Equal("en", english.Identifier.Code);
            // One step left from English selects another locale. The stored 0 is read back on the
            // next boot as "de".
            GameStart.Press("WelcomePopup/languageSlider/leftArrowButton");
            Assert.NotEqual(english, LocalizationSettings.SelectedLocale);
            Assert.Equal(0, PlayerPrefs.GetInt("settings:language"));

            GameStart.Press("WelcomePopup/backButton");
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible));
            Assert.False(WelcomePopup.Get.Visible);
            // By the time the main menu shows, the car preview has spawned meshes under its
            // container.
            Assert.True(Boot.Find("CarPreviewRenderManager/carVisualController/meshContainer").transform.childCount > 0);

            GameStart.Quit();
            GameStart.LoadBootScene();
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get != null && HomeWindow.Get.Visible));
            Assert.False(WelcomePopup.Get.Visible);
            Assert.Equal("de", LocalizationSettings.SelectedLocale.Identifier.Code);
        }
    }
}
