/*
 * Logs in through Steam at boot against an empty PlayFabBackend and checks the account it makes,
 * the profile ProfileService holds and the display-name rules. Each Start is a fresh run over the
 * same saves, so a second Start followed by LogIn shows what a later session reads from the
 * server. ActiveTicketCount being zero shows the login's Steam ticket was released, both after a
 * successful login and after a refused one.
 */
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Cache;
using DRIVE.PlayFab.Services.Profile;
using PlayFab.StandIn;
using Steamworks.StandIn;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Online
{
    /// <summary>Login through Steam, the profile and the display name.</summary>
    public class LoginTests : OnlineTest
    {
        private static ProfileService Profile => PFService.Get<ProfileService>();

        [Fact]
        public void TheFirstLoginMakesTheAccountNamedAfterTheSteamUser()
        {
            Start("Driver");
            LogIn();
            EngineLoop.RunFrames(5);

            // The first login creates exactly one account, keyed to the Steam id.
            var account = Assert.Single(PlayFabBackend.Accounts);
            Assert.Equal(SteamClientStandIn.SteamId.ToString(), account.SteamId);
            Assert.Equal("Driver", account.DisplayName);
            Assert.Equal(account.PlayFabId, Profile.ProfileID);
            Assert.Equal(account.EntityId, Profile.EntityID);
            Assert.Equal("Driver", Profile.DisplayName);
            Assert.Equal("Driver", Profile.PlayFabDisplayName);
            // The cache's "s" stat holds the account's s character id, so the per-class characters
            // are known right after login.
            Assert.Equal(account.CharacterIdOf("s"), PFService.Get<CacheService>().Stats.Get("s"));
            Assert.Equal(0, SteamClientStandIn.ActiveTicketCount);
        }

        [Fact]
        public void ARenameIsWhatTheNextLoginReads()
        {
            Start();
            LogIn();
            EngineLoop.RunFrames(5);

            // (true, null) is a success with no error.
            Assert.Equal((true, null), Await(() => Profile.UpdateDisplayName("Gravel Ace")));

            Start();
            LogIn();
            Assert.Equal("Gravel Ace", Profile.PlayFabDisplayName);
            // There is still one account, so the second login reused it and read the new name from
            // it.
            Assert.Equal("Gravel Ace", Assert.Single(PlayFabBackend.Accounts).DisplayName);
        }

        /// <summary>A new account whose Steam name another player holds gets a default name (a
        /// rename to a taken name is the options' test).</summary>
        [Fact]
        public void ATakenNameIsRefused()
        {
            // Another account already holds "Driver", so the new account's Steam name is taken.
            PlayFabBackend.CreateAccount(displayName: "Driver");
            Start("Driver");
            LogIn();
            EngineLoop.RunFrames(5);

            // The default name is "Player" followed by eleven digits.
            Assert.Matches("^Player[0-9]{11}$", Profile.PlayFabDisplayName);
        }

        /// <summary>Steam refuses the ticket: no account, the ticket is cancelled, and the game
        /// stays offline with money kept on the device.</summary>
        [Fact]
        public void ARefusedLoginLeavesTheGameOffline()
        {
            // A resolver that returns nulls makes the backend refuse every Steam ticket.
            PlayFabBackend.SteamTicketResolver = _ => (null, null);
            Start();
            EngineLoop.RunFrames(30);

            // The manager finishes initialising even though the login failed.
            Assert.True(PlayFabManager.Get.IsInitialized);
            Assert.False(PFService.Get<AuthService>().IsLoggedIn);
            Assert.Empty(PlayFabBackend.Accounts);
            Assert.Equal(0, SteamClientStandIn.ActiveTicketCount);
            // Money added while offline is still there after a few frames, with no server to hold
            // it.
            EconomyManager.Get.AddMoney(300);
            EngineLoop.RunFrames(5);
            Assert.Equal(300, EconomyManager.Get.Money);
        }

        [Fact]
        public void QuittingLogsOut()
        {
            Start();
            LogIn();

            GameStart.Quit();

            Assert.False(PFService.Get<AuthService>().IsLoggedIn);
            // Logging out clears ProfileID to an empty string.
            Assert.Equal("", Profile.ProfileID);
        }
    }
}
