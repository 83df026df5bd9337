/*
 * Tests the quick race window reached from the garage; the constructor navigates there with
 * ToQuickRace. Selected reads the selected region, the selected track definition's id and its
 * reversed flag into one tuple. Marked lists the normal ids of every track, in every region, whose
 * status is Selected. MapStart reads the local position of the map's start pivot. The tests press
 * buttons by object path and compare these values, the window's texts and the loaded scenes.
 */
using System.Linq;
using DRIVE.Managers;
using DRIVE.Start;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using DRIVE.UI.Windows.Career;
using PlayFab.StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using BiomeEnum = DRIVE.Managers.BiomesManager.BiomeEnum;

namespace DRIVE.Tests.RaceScreens
{
    /// <summary>The quick race's setup: its regions and tracks, either way round, their map, the
    /// class's leaderboard and the drive button.</summary>
    public class QuickRaceTests : RaceScreensTest
    {
        public QuickRaceTests()
        {
            ToQuickRace();
        }

        /// <summary>
        /// The id is taken from SelectedTrackDefinition, which becomes "forest02-reversed" when
        /// reversed. Marked reads normalDefinition, so it always gives the plain id.
        /// </summary>
        private static (BiomeEnum, string, bool) Selected
            => (BiomesManager.Get.SelectedBiome.biomeType, BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id, BiomesManager.Get.SelectedTrack.selectedReversed);

        /// <summary>The tracks marked Selected.</summary>
        private static string[] Marked => BiomesManager.Get.biomes.SelectMany(b => b.tracks)
            .Where(t => t.status == QuickRaceWindow.TrackStatus.Selected).Select(t => t.normalDefinition.id).ToArray();

        /// <summary>
        /// Where the map's start marker sits, which shows which end of the track the map starts
        /// from.
        /// </summary>
        private static Vector3 MapStart => Boot.Find("QuickRaceWindow/trackPathGenerator/startPointPivot").transform.localPosition;

        [Fact]
        public void ChoosingARegionAndATrackEitherWayRoundSelectsThemAndTheNextStartKeepsThem()
        {
            Assert.Equal((BiomeEnum.Holzberg, "track01", false), Selected);
            // The track's number out of the region's three.
            Assert.Equal("1/3", Text("trackElement/trackNumberText"));

            // The other region, then back: its first track each time.
            GameStart.Press("QuickRaceWindow/nextBiomeButton");
            Assert.Equal((BiomeEnum.DryCrumbs, "desert01", false), Selected);
            // Changing region selects that region's first track and redraws its map.
            Assert.Equal(new Vector3(0, 30, 0), MapStart);
            GameStart.Press("QuickRaceWindow/prevBiomeButton");
            Assert.Equal((BiomeEnum.Holzberg, "track01", false), Selected);

            // The next track, driven reversed: the map starts at its other end.
            GameStart.Press("QuickRaceWindow/nextTrackButton");
            Assert.Equal((BiomeEnum.Holzberg, "forest02", false), Selected);
            Assert.Equal(("2/3", "1.90 km"), (Text("trackElement/trackNumberText"), Text("trackElement/trackDistanceText")));
            // Only the track just chosen carries the Selected status.
            Assert.Equal(new[] { "forest02" }, Marked);
            GameStart.Press("trackElement/reversedTrackSelectionButton");
            // The reversed button switches to the reversed definition and its flag. The next
            // assert moves MapStart to (90, 30, 902), the other end of the track.
            Assert.Equal((BiomeEnum.Holzberg, "forest02-reversed", true), Selected);
            Assert.True(Boot.Find("trackElement/reversedTrackSelectedDoodleGameObject").activeSelf);
            Assert.Equal(new Vector3(90, 30, 902), MapStart);

            // The region and the track are saved when the game quits; the way round is not.
            GameStart.Quit();
            // A quit and a fresh Run reload the saved selection. The reversed flag comes back
            // false.
            GameStart.Run();
            Assert.Equal((BiomeEnum.Holzberg, "forest02", false), Selected);
        }

        [Fact]
        public void ALockedTrackOrRegionShowsTheSoonAvailablePopupInsteadOfARace()
        {
            // Back from the first track to the last, which is locked: it stays locked.
            GameStart.Press("QuickRaceWindow/prevTrackButton");
            // Going back from the first track wraps round to the last one, forest03, whose status
            // stays Locked.
            Assert.Equal(("forest03", QuickRaceWindow.TrackStatus.Locked), (BiomesManager.Get.SelectedTrack.normalDefinition.id, BiomesManager.Get.SelectedTrack.status));
            // A locked track is never marked Selected, so nothing is marked.
            Assert.Empty(Marked);
            // The drive button's label changes to "button.locked" for a locked track.
            Assert.Equal("button.locked", Text("BottomBar/southButton/label"));
            GameStart.Press("BottomBar/southButton/button");
            Assert.True(SoonAvailablePopup.Get.Visible);
            // The press opens the popup and loads no stage scene.
            Assert.False(SceneManager.GetSceneByName("Holzberg").isLoaded);
            GameStart.Press("SoonAvailablePopup/cancelButton");

            GameStart.Press("QuickRaceWindow/nextBiomeButton");
            // The second region is locked, and its selector shows the locked content.
            Assert.Equal(BiomesManager.StageStatus.Locked, BiomesManager.Get.SelectedBiome.status);
            Assert.True(Boot.Find("biomeSelectorElementPrefab(Clone)/lockedContent").activeInHierarchy);

            GameStart.Press("BottomBar/southButton/button");
            Assert.True(SoonAvailablePopup.Get.Visible);
            Assert.Equal("popup.title.newBiomeSoon", Text("SoonAvailablePopup/titleText"));
            // A locked region also loads no scene, and its popup uses the new-region title.
            Assert.False(SceneManager.GetSceneByName("DryCrumbs").isLoaded);

            // Back on the quick race; leaving it leaves an unlocked region selected.
            GameStart.Press("SoonAvailablePopup/cancelButton");
            Assert.True(QuickRaceWindow.Get.Visible);
            GameStart.Press("TopBar/eastButton/button");
            Assert.True(GarageWindow.Get.Visible);
            // Leaving the window from a locked region leaves Holzberg selected.
            Assert.Equal(BiomeEnum.Holzberg, BiomesManager.Get.SelectedBiome.biomeType);
        }

        [Fact]
        public void TheLeaderboardButtonShowsTheClassesBest()
        {
            // The player's PlayFab id is shown only after the sign-in has answered.
            SignIn();
            Assert.Equal(PlayFabBackend.CurrentAccount.PlayFabId, Text("HomeWindow/playFabPlayerId"));
            var rival = PlayFabBackend.CreateAccount(displayName: "Rival");
            // The score is in milliseconds: 61250 ms is 61.250 s, shown as "01:01.250".
            PlayFabBackend.PostScore(rival.PlayFabId, "d", "de.track01.score", "track01", 61250);
            GameStart.Press("trackElement/leaderboardButton");
            // The popup waits on the server's answer, so the test runs frames until it shows.
            Assert.True(EngineLoop.RunUntil(() => LeaderboardPopup.Get.Visible));
            Assert.Equal("Rival", Text("entriesContainer/entryPrefab(Clone)/driverNameText"));
            Assert.Equal("01:01.250", Text("entriesContainer/entryPrefab(Clone)/totalTimeText"));
        }
    }
}
