/*
 * Drives the customize window for rally02's class D: previewing the next bonnet, buying and
 * equipping it, the refusals for too little money and too high a class, and switching part type.
 * ToCustomize boots through GarageStart and calls CustomizeRally02, which unlocks the car, adds
 * the money, opens the garage on it and enters customize; being internal, CustomizeRally02 lets
 * other tests reach the same window from a game already started. Equipped lists the selected
 * preset's parts by name, bonnet then spoiler, so each check compares the bonnet on the car.
 */
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Managers;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using Xunit;

namespace DRIVE.Tests.Garage
{
    /// <summary>Job 7, and job 6 for a part: customize a bought car, preview, buy and equip parts.</summary>
    public class CustomizeTests : EngineTest
    {
        /// <summary>
        /// Single throws if the name is missing or appears twice, so a content change fails loudly
        /// rather than picking a wrong part.
        /// </summary>
        private static CarPartDefinition Part(string name) => CarSetupsManager.Get.resources.RuntimeCarParts.Single(p => p.name == name);

        /// <summary>
        /// Evaluated on each access, so it shows previews as well as saved equips.
        /// </summary>
        private static string[] Equipped => CarPresetsManager.Get.SelectedPreset.equippedParts.Select(p => p.name).ToArray();

        /// <summary>Rally02's class D, bought, customized with this money: its bonnets are 01 (its
        /// own), 02 (class D, 200), 03 (class A) and 04 (class S).</summary>
        private static void ToCustomize(int money)
        {
            GarageStart.Run();
            CustomizeRally02(money);
        }

        /// <summary>ToCustomize from the main menu of a game already started.</summary>
        internal static void CustomizeRally02(int money)
        {
            var rally02 = CarSetupsManager.Get.resources.RuntimeCarSetups.Single(c => c.carName == "Rally02");
            // As a career reward gives it.
            CarPresetsManager.Get.UnlockCar(rally02, ClassType.D);
            EconomyManager.Get.AddMoney(money);
            GarageStart.ToGarage();
            // Next car moves from rally01 to rally02, and on an owned car the action button opens
            // customize rather than a buy popup.
            GameStart.Press("GarageWindow/nextCarButton");
            GameStart.Press("GarageWindow/actionButton");
            Assert.True(CustomizeCarWindow.Get.Visible);
            // The starting parts are rally02's own bonnet and spoiler; the tests return to these
            // whenever a preview is undone.
            Assert.Equal(new[] { "Rally02-Bonnet-01", "Rally02-Spoiler-01" }, Equipped);
        }

        [Fact]
        public void APreviewedPartIsEquippedOnlyUntilTheWindowIsLeft()
        {
            ToCustomize(0);

            // Next part puts bonnet 02 on the car at once as a preview; the price on the button
            // shows it is not owned.
            GameStart.Press("CustomizeCarWindow/nextPartButton");
            Assert.Equal(new[] { "Rally02-Bonnet-02", "Rally02-Spoiler-01" }, Equipped);
            Assert.Equal("$200", GarageStart.Text("BottomBar/southButton/label"));

            // Leaving by the top bar's back button undoes the preview on both the selected and the
            // preview preset.
            GameStart.Press("TopBar/eastButton/button");

            Assert.False(CustomizeCarWindow.Get.Visible);
            Assert.True(GarageWindow.Get.Visible);
            Assert.Equal(new[] { "Rally02-Bonnet-01", "Rally02-Spoiler-01" }, Equipped);
            Assert.Contains(Part("Rally02-Bonnet-01"), CarPresetsManager.Get.PreviewPreset.equippedParts);
        }

        [Fact]
        public void ABoughtPartEquippedIsKeptAtTheNextStart()
        {
            // 300 against bonnet 02's price of 200 leaves 100.
            ToCustomize(300);
            GameStart.Press("CustomizeCarWindow/nextPartButton");

            GameStart.Press("BottomBar/southButton/button");
            Assert.True(BuyPartPopup.Get.Visible);
            GameStart.Press("BuyPartPopup/buyPartButton");
            Assert.False(BuyPartPopup.Get.Visible);
            Assert.True(Part("Rally02-Bonnet-02").IsPurchased);
            Assert.Equal(100, EconomyManager.Get.Money);
            // Buying does not equip: the label moves to equip, and a second press equips the part.
            Assert.Equal("button.equip", GarageStart.Text("BottomBar/southButton/label"));
            GameStart.Press("BottomBar/southButton/button");
            Assert.Equal("button.equipped", GarageStart.Text("BottomBar/southButton/label"));
            GameStart.Press("TopBar/eastButton/button");
            Assert.Equal(new[] { "Rally02-Bonnet-02", "Rally02-Spoiler-01" }, Equipped);
            // After the quit and restart, the equipped bonnet, its purchase and the reduced money
            // all come back from the saves.
            GameStart.Quit();

            GarageStart.Run();

            Assert.Equal(new[] { "Rally02-Bonnet-02", "Rally02-Spoiler-01" }, Equipped);
            Assert.True(Part("Rally02-Bonnet-02").IsPurchased);
            Assert.Equal(100, EconomyManager.Get.Money);
        }

        [Fact]
        public void APartThatCannotBeBoughtShowsWhy()
        {
            // 100 is below bonnet 02's 200, so buying is refused with a generic popup and the buy
            // popup never opens.
            ToCustomize(100);

            GameStart.Press("CustomizeCarWindow/nextPartButton");
            GameStart.Press("BottomBar/southButton/button");
            Assert.False(BuyPartPopup.Get.Visible);
            Assert.Equal("Not enough money", GarageStart.Text("GenericPopup/titleText"));
            GameStart.Press("GenericPopup/closeButton");

            // The next bonnet, 03, is class A, above this class D car, so the button shows the
            // high class label and pressing it opens the low class notice.
            GameStart.Press("CustomizeCarWindow/nextPartButton");
            Assert.Equal("button.high.class", GarageStart.Text("BottomBar/southButton/label"));
            GameStart.Press("BottomBar/southButton/button");
            Assert.True(GenericPopup.Get.Visible);
            Assert.Equal("popup.title.lowClass", GarageStart.Text("GenericPopup/titleText"));
            GameStart.Press("GenericPopup/closeButton");

            // Leaving undoes the preview, and nothing was bought or spent.
            GameStart.Press("TopBar/eastButton/button");
            Assert.Equal(new[] { "Rally02-Bonnet-01", "Rally02-Spoiler-01" }, Equipped);
            Assert.False(Part("Rally02-Bonnet-02").IsPurchased);
            Assert.Equal(100, EconomyManager.Get.Money);
        }

        [Fact]
        public void ChangingThePartTypeUndoesThePreview()
        {
            ToCustomize(0);
            GameStart.Press("CustomizeCarWindow/nextPartButton");

            // Switching from bonnets to the next part type drops the bonnet preview, and the label
            // shows the part now displayed is already equipped.
            GameStart.Press("CustomizeCarWindow/nextPartTypeButton");

            Assert.Equal(new[] { "Rally02-Bonnet-01", "Rally02-Spoiler-01" }, Equipped);
            Assert.Equal("button.equipped", GarageStart.Text("BottomBar/southButton/label"));
        }
    }
}
