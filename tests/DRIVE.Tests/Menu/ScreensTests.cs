/*
 * Checks the window and popup behaviour shared by every screen, starting from the main menu, which
 * the constructor reaches the same way MainMenuTests does. It covers the bars a window turns on,
 * the task from Show that Hide ends, GenericPopup's flow and UIManager's top-window lookup and
 * closing. Calls that start a flow run inside EngineLoop.Run, and the tests read the returned
 * task's status afterwards.
 */
using Cysharp.Threading.Tasks;
using DRIVE.Managers;
using DRIVE.Metagame.Events;
using DRIVE.Start;
using DRIVE.UI.Core;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Menu
{
    /// <summary>The screens' foundation that every window stands on.</summary>
    public class ScreensTests : EngineTest
    {
        public ScreensTests()
        {
            GameStart.Run();
            Assert.True(EngineLoop.RunUntil(() => WelcomePopup.Get.Visible));
            GameStart.Press("WelcomePopup/backButton");
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible));
        }

        [Fact]
        public void ShowMakesTheWindowVisibleWithTheBarsItsFlagsAsk()
        {
            // The home window shows no top bar, so it is the credits window that turns it on,
            // while the bottom bar stays hidden.
            Assert.False(TopBar.Get.IsVisible);

            GameStart.Press("HomeWindow/creditsButton");

            Assert.True(CreditsWindow.Get.Visible);
            Assert.True(TopBar.Get.IsVisible);
            Assert.True(Boot.Find("TopBar/eastButton").activeSelf);
            Assert.False(BottomBar.Get.IsVisible);
        }

        [Fact]
        public void HideEndsTheWaitingTask()
        {
            var task = default(UniTask<VoidC>);
            // Show's task stays pending while the window is open and ends only when Hide runs,
            // even in a separate loop step.
            EngineLoop.Run(() => task = CreditsWindow.Get.Show(false).Task());
            Assert.Equal(UniTaskStatus.Pending, task.Status);

            EngineLoop.Run(() => CreditsWindow.Get.Hide(false));

            Assert.Equal(UniTaskStatus.Succeeded, task.Status);
            Assert.False(CreditsWindow.Get.Visible);
        }

        [Fact]
        public void GenericPopupRunsItsSubmitAndReturnsWhenClosed()
        {
            var submitted = false;
            var flow = default(UniTask);
            EngineLoop.Run(() => flow = GenericPopup.Get.Flow("popup.title", "popup.description", () => submitted = true));

            // Submit runs the callback but leaves the flow pending; only close ends it.
            GameStart.Press("GenericPopup/submitButton");
            Assert.True(submitted);
            Assert.Equal(UniTaskStatus.Pending, flow.Status);

            GameStart.Press("GenericPopup/closeButton");
            Assert.Equal(UniTaskStatus.Succeeded, flow.Status);
            Assert.False(GenericPopup.Get.Visible);
        }

        [Fact]
        public void UIManagerFindsTheWindowOnTopAndClosesDownToAWindow()
        {
            EngineLoop.Run(() => GenericPopup.Get.Flow("popup.title", "popup.description", null).Forget());
            // The popup is made the last sibling so it is drawn above the home window before
            // GetWindowOnTop is asked.
            GenericPopup.Get.transform.SetAsLastSibling();
            Assert.Same(GenericPopup.Get, UIManager.Get.GetWindowOnTop());

            // Everything above HomeWindow is closed, leaving HomeWindow open and on top again.
            UIManager.Get.CloseUntil<HomeWindow>();

            Assert.False(GenericPopup.Get.Visible);
            Assert.True(HomeWindow.Get.Visible);
            Assert.Same(HomeWindow.Get, UIManager.Get.GetWindowOnTop());
        }
    }
}
