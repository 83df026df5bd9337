using System.IO;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Profile;
using DRIVE.Start;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using PlayFab.StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Options
{
    /// <summary>The game page's account buttons (rename, reset progress) and the redeem-code
    /// popup.</summary>
    public class OptionsAccountTests : EngineTest
    {
        private static string Text(string path) => Boot.Find(path).GetComponent<TMP_Text>().text;

        /// <summary>The game's server signs the player in, as the boot scene's PlayFabManager
        /// does.</summary>
        private static void SignIn()
        {
            // RunUntil reports whether the condition came true in time, so a login that never
            // finishes fails here and not in a later step.
            Assert.True(EngineLoop.RunUntil(() => PlayFabManager.Get.IsInitialized && PFService.Get<AuthService>().IsLoggedIn));
        }

        [Fact]
        public void RenameSendsTheNewNameToTheProfile()
        {
            OptionsScene.OpenFromMainMenu("Steam Name");
            SignIn();

            GameStart.Press("changeNameButton/button");
            Assert.True(ChangeNamePopup.Get.Visible);
            Boot.Find("ChangeNamePopup/displayNameInputField").GetComponent<TMP_InputField>().text = "Rally Ace";
            GameStart.Press("ChangeNamePopup/confirmButton");
            // Ten frames give the rename time to reach the server and for its answer to come back
            // before the asserts.
            EngineLoop.RunFrames(10);

            Assert.Equal("Rally Ace", PlayFabBackend.CurrentAccount.DisplayName);
            Assert.Equal("Rally Ace", PFService.Get<ProfileService>().PlayFabDisplayName);
            Assert.Equal("popup.description.change.name.success", Text("ChangeNamePopup/outputMessageText"));

            GameStart.Press("ChangeNamePopup/backButton");
            Assert.False(ChangeNamePopup.Get.Visible);
            // Once the popup closes, the options page shows the new name.
            Assert.Equal("Rally Ace", Text("displayNameText"));
            // The popup closed, the top bar's back leaves the options.
            GameStart.Press("TopBar/eastButton/button");
            Assert.True(HomeWindow.Get.Visible);
        }

        /// <summary>Opens the redeem popup from the options of a started, signed-in game and
        /// gives the code it shows.</summary>
        private static string RedeemCode(string steamUser = "Player One")
        {
            OptionsScene.OpenFromMainMenu(steamUser);
            SignIn();
            GameStart.Press("OptionsWindow/redeemButton");
            EngineLoop.RunFrames(10);
            // A signed-in player sees the code and not the login error; the refused-login test
            // checks the opposite.
            Assert.True(EndlessCodePopup.Get.Visible);
            Assert.True(Boot.Find("EndlessCodePopup/codeText").activeSelf);
            Assert.False(Boot.Find("EndlessCodePopup/loginError").activeSelf);
            return Text("EndlessCodePopup/codeText");
        }

        [Fact]
        public void RedeemShowsThePlayersCodeCopiesItAndKeepsItAndAnotherPlayerGetsAnother()
        {
            var code = RedeemCode();
            // Four groups of four upper-case letters or digits joined by hyphens, for example
            // ABCD-1234-EFGH-5678; the same code is kept in PlayerPrefs under the key checked
            // next.
            Assert.Matches("^[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}$", code);
            Assert.Equal(code, PlayerPrefs.GetString("endless-redeem-code-001"));

            // The first confirm copies the code, the second closes the popup.
            GameStart.Press("EndlessCodePopup/confirmButton");
            Assert.Equal(code, GUIUtility.systemCopyBuffer);
            Assert.True(EndlessCodePopup.Get.Visible);
            GameStart.Press("EndlessCodePopup/confirmButton");
            Assert.False(EndlessCodePopup.Get.Visible);

            GameStart.Press("OptionsWindow/redeemButton");
            // Reopening the popup in the same run, and again after a quit and a new start over the
            // same saves, gives the same code.
            Assert.Equal(code, Text("EndlessCodePopup/codeText"));
            GameStart.Quit();
            Assert.Equal(code, RedeemCode());

            // Another player, on a machine of their own.
            GameStart.Quit();
            // Deleting the persistent data and starting as another Steam user makes a different
            // player, whose code must differ.
            Directory.Delete(Application.persistentDataPath, true);
            var other = RedeemCode("Player Two");
            Assert.Matches("^[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}$", other);
            Assert.NotEqual(code, other);
        }

        [Fact]
        public void RenameToATakenNameSaysWhyAndAnEmptyNameClosesThePopup()
        {
            OptionsScene.OpenFromMainMenu("Steam Name");
            SignIn();
            // A second account already holds the name the test then tries to take.
            PlayFabBackend.CreateAccount(displayName: "Taken Name");

            GameStart.Press("changeNameButton/button");
            var input = Boot.Find("ChangeNamePopup/displayNameInputField").GetComponent<TMP_InputField>();
            input.text = "Taken Name";
            GameStart.Press("ChangeNamePopup/confirmButton");
            EngineLoop.RunFrames(10);

            // The refused rename leaves the server's name as it was, and the popup stays open with
            // the reason.
            Assert.Equal("Steam Name", PlayFabBackend.CurrentAccount.DisplayName);
            Assert.Equal("Name not available", Text("ChangeNamePopup/outputMessageText"));
            Assert.True(ChangeNamePopup.Get.Visible);

            // An empty name closes the popup at once, without running frames, and the name on the
            // server stays.
            input.text = "";
            GameStart.Press("ChangeNamePopup/confirmButton");
            Assert.False(ChangeNamePopup.Get.Visible);
            Assert.Equal("Steam Name", PlayFabBackend.CurrentAccount.DisplayName);
        }

        [Fact]
        public void RedeemCodeWhenTheServerRefusedTheLoginShowsTheLoginError()
        {
            // The resolver maps every Steam ticket to no account, so the server refuses the login.
            PlayFabBackend.SteamTicketResolver = _ => (null, null);
            OptionsScene.OpenFromMainMenu();

            GameStart.Press("OptionsWindow/redeemButton");

            Assert.True(EndlessCodePopup.Get.Visible);
            Assert.True(Boot.Find("EndlessCodePopup/loginError").activeSelf);
            Assert.False(Boot.Find("EndlessCodePopup/codeText").activeSelf);

            // With no code, confirm copies nothing and closes the popup.
            var clipboard = GUIUtility.systemCopyBuffer;
            GameStart.Press("EndlessCodePopup/confirmButton");
            // The clipboard is compared with whatever it held before the press.
            Assert.Equal(clipboard, GUIUtility.systemCopyBuffer);
            Assert.False(EndlessCodePopup.Get.Visible);
        }

        [Fact]
        public void ResetProgressClearsTheSettingsAndQuitsAfterItsDelay()
        {
            OptionsScene.OpenFromMainMenu();
            // A setting is saved first so the reset has something to clear.
            PlayerPrefs.SetInt("settings:subtitles", 0);

            GameStart.Press("resetProgressButton/button");
            Assert.True(GenericPopup.Get.Visible);
            GameStart.Press("GenericPopup/submitButton");

            Assert.False(PlayerPrefs.HasKey("settings:subtitles"));
            Assert.False(PlayerPrefs.HasKey("welcome.popup.shown"));
            Assert.True(Boot.Find("OptionsWindow/restartPanel").activeSelf);
            // 2.8 s after the confirm the game still runs, and 0.3 s more quits it, so the delay
            // lies between 2.8 and 3.1 seconds.
            EngineLoop.RunSeconds(2.8f);
            Assert.False(EngineLoop.HasQuit);
            EngineLoop.RunSeconds(0.3f);
            Assert.True(EngineLoop.HasQuit);

            // The next start over the same saves shows the welcome popup again, because the reset
            // removed the key that records it was shown.
            OptionsScene.Start();
            Assert.True(EngineLoop.RunUntil(() => WelcomePopup.Get.Visible));
        }
    }
}
