/*
 * Boots the game in the constructor, closes the welcome popup and waits for the main menu, so each
 * test starts from the home window. The tests press the home window's buttons and check where each
 * leads: credits and achievements return to the home window, the link buttons print their targets,
 * and exit ends the engine loop. The achievements test reaches its popup through the customize
 * flow. It buys and equips a part first, so exactly one achievement is unlocked.
 */
using System;
using System.IO;
using System.Linq;
using DRIVE.Start;
using DRIVE.Tests.Garage;
using DRIVE.UI.Elements;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Menu
{
    public class MainMenuTests : EngineTest
    {
        public MainMenuTests()
        {
            // On this boot the welcome popup shows first, and it must be closed before HomeWindow
            // becomes visible.
            GameStart.Run();
            Assert.True(EngineLoop.RunUntil(() => WelcomePopup.Get.Visible));
            GameStart.Press("WelcomePopup/backButton");
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible));
        }

        [Fact]
        public void CreditsOpensAndBackReturnsToTheMainMenu()
        {
            GameStart.Press("HomeWindow/creditsButton");
            Assert.True(CreditsWindow.Get.Visible);

            // The first way out is the top bar's east button; the second, below, is the window's
            // own close button.
            GameStart.Press("TopBar/eastButton/button");

            Assert.False(CreditsWindow.Get.Visible);
            Assert.True(HomeWindow.Get.Visible);

            GameStart.Press("HomeWindow/creditsButton");
            GameStart.Press("CreditsWindow/closeButton");

            Assert.False(CreditsWindow.Get.Visible);
            Assert.True(HomeWindow.Get.Visible);
        }

        /// <summary>Equipping a bought part unlocks one achievement; the popup marks it alone and
        /// shows the description of the selected achievement, its key while no table holds it.</summary>
        [Fact]
        public void AchievementsShowTheUnlockedOneAndTheSelectedDescriptionAndBackReturnsToTheMainMenu()
        {
            // Opens customize on Rally02 through the CustomizeTests helper. The presses then pick
            // the next part, buy it in the popup, equip it with the south button, and back out
            // twice to the main menu.
            CustomizeTests.CustomizeRally02(200);
            GameStart.Press("CustomizeCarWindow/nextPartButton");
            GameStart.Press("BottomBar/southButton/button");
            GameStart.Press("BuyPartPopup/buyPartButton");
            GameStart.Press("BottomBar/southButton/button");
            GameStart.Press("TopBar/eastButton/button");
            GameStart.Press("TopBar/eastButton/button");
            Assert.True(HomeWindow.Get.Visible);

            GameStart.Press("HomeWindow/achievementsButton");

            Assert.True(AchievementsPopup.Get.Visible);
            var elements = Boot.Find("AchievementsPopup").GetComponentsInChildren<AchievementStatusElement>();
            // Only elements whose completed content is active count as unlocked. The one-element
            // array shows no other achievement was set.
            Assert.Equal(new[] { "ACH_CAR_CUSTOMIZED_FIRST_TIME" }, elements.Where(e => e.transform.Find("achievementCompletedContent").gameObject.activeSelf).Select(e => e.name));
            // Before the test selects anything, the description is ACH_PAPARAZZO's, shown as its
            // key because no table holds its text.
            Assert.Equal("ACH_PAPARAZZO_DESCRIPTION", GarageStart.Text("AchievementsPopup/achievementDescription"));
            // Changing the EventSystem's selection is enough to swap the description to the
            // selected achievement.
            EventSystem.current.SetSelectedGameObject(elements.Single(e => e.name == "ACH_CAR_CUSTOMIZED_FIRST_TIME").gameObject);
            Assert.Equal("ACH_CAR_CUSTOMIZED_FIRST_TIME_DESCRIPTION", GarageStart.Text("AchievementsPopup/achievementDescription"));
            GameStart.Press("AchievementsPopup/cancelButton");

            Assert.False(AchievementsPopup.Get.Visible);
            Assert.True(HomeWindow.Get.Visible);
        }

        [Fact]
        public void LinkButtonsOpenTheirAddresses()
        {
            // Console output is caught because pressing a link button prints an "[OpenURL] " line.
            // It is restored in finally so that a failing press does not leave later output going
            // into this buffer.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                GameStart.Press("HomeWindow/discordButton");
                GameStart.Press("HomeWindow/youtubeButton");
                GameStart.Press("HomeWindow/wishlistButton");
            }
            finally
            {
                Console.SetOut(console);
            }

            var printed = output.ToString();
            // Only the start of each address is checked, one for each of the three buttons.
            Assert.Contains("[OpenURL] https://discord.gg/", printed);
            Assert.Contains("[OpenURL] https://www.youtube.com/", printed);
            Assert.Contains("[OpenURL] https://store.steampowered.com/app/", printed);
        }

        [Fact]
        public void ExitQuitsTheGame()
        {
            // HasQuit is read after one more frame, so a quit requested during the press has a
            // frame to take effect.
            Boot.Press("HomeWindow/exitButton", out _);
            EngineLoop.RunFrames(1);

            Assert.True(EngineLoop.HasQuit);
        }
    }
}
