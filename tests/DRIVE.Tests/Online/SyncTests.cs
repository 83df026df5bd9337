using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using DRIVE.UI.Popups;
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
        public void ACarAndAPartBoughtOnlineAreUnlockedOnAnotherMachine()
        {
            Start();
            LogIn();
            EconomyManager.Get.AddMoney(1100);
            var car = CarPresetsManager.Get.presets.Single(p => p.classType == ClassType.A);
            var part = CarSetupsManager.Get.resources.RuntimeCarParts.Single(p => p.classType == ClassType.A);
            EngineLoop.Run(() => BuyCarPopup.Get.Flow(car).Forget());
            GameStart.Press("BuyCarPopup/buyCarButton");
            EngineLoop.Run(() => BuyPartPopup.Get.Flow(part, car).Forget());
            GameStart.Press("BuyPartPopup/buyPartButton");
            // Parts go to the server in batches; leaving the game's window sends what is waiting.
            EngineLoop.SetFocus(false);
            EngineLoop.RunFrames(5);

            StartOnAnotherMachine();

            car = CarPresetsManager.Get.presets.Single(p => p.classType == ClassType.A);
            part = CarSetupsManager.Get.resources.RuntimeCarParts.Single(p => p.classType == ClassType.A);
            Assert.True(EngineLoop.RunUntil(() => car.Status.isPurchased && part.IsPurchased, 60));
            Assert.True(part.IsUnlocked);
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
            Assert.Equal(380, PlayFabBackend.Accounts.Single().VirtualCurrency["SC"]);

            StartOnAnotherMachine();

            Assert.Equal(380, EconomyManager.Get.Money);
        }
    }
}
