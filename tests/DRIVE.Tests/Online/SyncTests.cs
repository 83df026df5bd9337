using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.Managers;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows.Career.Definitions;
using PlayFab.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Online
{
    /// <summary>What the player buys and earns while logged in is kept on the server, and comes
    /// back on another machine.</summary>
    public class SyncTests : OnlineTest
    {
        /// <summary>The game's next start on another machine: no saves of its own.</summary>
        private static void StartOnAnotherMachine()
        {
            GameStart.Quit();
            Directory.Delete(Application.persistentDataPath, true);
            Start();
            LogIn();
        }

        [Fact]
        public void APartBoughtOnlineIsUnlockedOnAnotherMachine()
        {
            Start();
            LogIn();
            EconomyManager.Get.AddMoney(100);
            var part = CarSetupsManager.Get.resources.RuntimeCarParts.Single(p => p.name == "Rally01-Bonnet-02");
            EngineLoop.Run(() => BuyPartPopup.Get.Flow(part, CarPresetsManager.Get.SelectedPreset).Forget());
            GameStart.Press("BuyPartPopup/buyPartButton");
            // Parts go to the server in batches; leaving the game's window sends what is waiting.
            EngineLoop.SetFocus(false);
            EngineLoop.RunFrames(5);

            StartOnAnotherMachine();

            // The part is looked up again after the restart, so the check reads the new run's part
            // rather than the earlier object.
            part = CarSetupsManager.Get.resources.RuntimeCarParts.Single(p => p.name == "Rally01-Bonnet-02");
            Assert.True(EngineLoop.RunUntil(() => part.IsPurchased && part.IsUnlocked, 60));
            // Buying one part brings back only that part: the car rally01-a stays unbought on the
            // new machine.
            Assert.False(CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally01-a").Status.isPurchased);
        }

        /// <summary>A bought car is sent at once; parts wait for a full batch or for the game to
        /// lose focus.</summary>
        [Fact]
        public void ACarIsSentAtOnceAndPartsWaitForTheirBatch()
        {
            Start();
            LogIn();
            EconomyManager.Get.AddMoney(1000);
            var car = CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally01-a");
            EngineLoop.Run(() => BuyCarPopup.Get.Flow(car).Forget());

            GameStart.Press("BuyCarPopup/buyCarButton");

            // Right after the press the account holds only the car's item, because the car went
            // out at once while its parts still wait.
            var inventory = PlayFabBackend.Accounts.Single().Inventory;
            Assert.Equal(new[] { car.GetRemoteSaveKey() }, inventory.Select(i => i.ItemId));
            EngineLoop.SetFocus(false);
            EngineLoop.RunFrames(5);
            // After the focus loss the waiting batch has gone: one car-setup item, then two
            // car-part items whose ids match the car's equipped parts in order.
            Assert.Equal(new[] { "car-setup", "car-part", "car-part" }, inventory.Select(i => i.ItemClass));
            Assert.Equal(car.equippedParts.Select(p => p.GetRemoteSaveKey()), inventory.Skip(1).Select(i => i.ItemId));
        }

        [Fact]
        public void CareerProgressSavedOnlineComesBackOnAnotherMachine()
        {
            Start();
            LogIn();
            var race = CareerManager.Get.LatestSelectedRace;
            race.UpdateTrackStatus(race.raceTracks[0].trackPathDefinition, RaceDefinition.RaceTrackStatus.Completed);
            // Saving, then running five frames, lets the completed track reach the server before
            // the wipe.
            CareerManager.Get.Save();
            EngineLoop.RunFrames(5);

            StartOnAnotherMachine();

            race = CareerManager.Get.LatestSelectedRace;
            // The status comes back from the server some time after the start, so the test waits
            // for it, with a limit of 60, instead of checking once.
            Assert.True(EngineLoop.RunUntil(() => race.GetRallyTrackStatus(race.raceTracks[0].trackPathDefinition) == RaceDefinition.RaceTrackStatus.Completed, 60));
        }

        [Fact]
        public void MoneyEarnedAndSpentIsTheServersBalanceOnAnotherMachine()
        {
            Start();
            LogIn();

            EconomyManager.Get.AddMoney(500);
            EngineLoop.RunFrames(5);
            EconomyManager.Get.AddMoney(-120);
            EngineLoop.RunFrames(5);
            // 500 then -120 leaves 380 in the server's SC currency; checking it before the wipe
            // shows the later balance really came from the server.
            Assert.Equal(380, PlayFabBackend.Accounts.Single().VirtualCurrency["SC"]);

            StartOnAnotherMachine();

            Assert.Equal(380, EconomyManager.Get.Money);
        }
    }
}
