/*
 * Drives buying a car in the garage through the UI: a purchase with enough money, a refusal for
 * lack of money, and a locked class that opens a notice instead of the buy popup. Each test starts
 * the game with GarageStart, adds money through EconomyManager and opens the garage; the first two
 * then move to rally02's class D, priced at 500. Results are checked on the preset's purchase
 * status, the selected preset, the money and the labels, and the first test checks them again
 * after a quit and restart.
 */
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.UI.Elements;
using DRIVE.UI.Popups;
using DRIVE.UI.Windows;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace DRIVE.Tests.Garage
{
    /// <summary>Job 6, a car: bought in the garage with the game's money, both saved.</summary>
    public class BuyCarTests : EngineTest
    {
        /// <summary>
        /// Read on each access, so after a restart it yields the new start's preset.
        /// </summary>
        private static PresetConfig Rally02D => CarPresetsManager.Get.presets.Single(p => p.GetLocalSaveKey() == "rally02-d");

        /// <summary>Rally02's class D (unlocked, for sale at 500) in the garage, with this money.</summary>
        private static void ToCarForSale(int money)
        {
            GarageStart.Run();
            EconomyManager.Get.AddMoney(money);
            GarageStart.ToGarage();
            GameStart.Press("GarageWindow/nextCarButton");
            // The price on the south button confirms the car for sale is showing before anything
            // is bought.
            Assert.Equal("$500", GarageStart.Text("BottomBar/southButton/label"));
        }

        /// <summary>The gamepad's confirm on the selected object: the current car's selector.</summary>
        private static void ConfirmTheCurrentCarsSelector()
        {
            // Takes whatever the EventSystem has selected, here the current car's selector; its
            // button click is invoked inside a frame, then frames run as Press does.
            var selector = EventSystem.current.currentSelectedGameObject.GetComponent<CarSelectorElement>();
            EngineLoop.Run(() => selector.GetComponentInChildren<Button>().onClick.Invoke());
            EngineLoop.RunFrames(5);
        }

        [Fact]
        public void BuyingACarTakesItsPriceAndBothAreSaved()
        {
            // 600 against the 500 price leaves 100, the amount checked below and after the
            // restart.
            ToCarForSale(600);
            // Confirming the selector and pressing the action button both open the buy popup;
            // cancel closes it without buying.
            ConfirmTheCurrentCarsSelector();
            Assert.True(BuyCarPopup.Get.Visible);
            GameStart.Press("BuyCarPopup/cancelButton");

            GameStart.Press("GarageWindow/actionButton");
            Assert.True(BuyCarPopup.Get.Visible);
            // After buying, the car becomes the selected preset and the south button changes from
            // the price to the drive label key.
            GameStart.Press("BuyCarPopup/buyCarButton");

            Assert.False(BuyCarPopup.Get.Visible);
            Assert.True(Rally02D.Status.isPurchased);
            Assert.Same(Rally02D, CarPresetsManager.Get.SelectedPreset);
            Assert.Equal(100, EconomyManager.Get.Money);
            Assert.Equal("$100", GarageStart.Text("TopBar/moneyText"));
            Assert.Equal("button.drive", GarageStart.Text("BottomBar/southButton/label"));
            // Confirming the selector on an owned car now opens quick race instead of the buy
            // popup.
            ConfirmTheCurrentCarsSelector();
            Assert.True(QuickRaceWindow.Get.Visible);
            GameStart.Quit();

            // The second start reads the saves written before the quit.
            GarageStart.Run();

            Assert.True(Rally02D.Status.isPurchased);
            Assert.Same(Rally02D, CarPresetsManager.Get.SelectedPreset);
            Assert.Equal(100, EconomyManager.Get.Money);
        }

        [Fact]
        public void WithoutEnoughMoneyNothingIsBought()
        {
            // 499 is one short of the 500 price.
            ToCarForSale(499);

            // Through the selector, lack of money shows a generic popup; through the action button
            // the buy popup opens, but its buy button leaves it open and buys nothing.
            ConfirmTheCurrentCarsSelector();
            Assert.True(GenericPopup.Get.Visible);
            Assert.Equal("Not enough money", GarageStart.Text("GenericPopup/titleText"));
            GameStart.Press("GenericPopup/closeButton");

            GameStart.Press("GarageWindow/actionButton");
            GameStart.Press("BuyCarPopup/buyCarButton");
            Assert.True(BuyCarPopup.Get.Visible);
            GameStart.Press("BuyCarPopup/cancelButton");

            // After both attempts nothing changed: rally01-d stays selected and the money is
            // untouched.
            Assert.False(BuyCarPopup.Get.Visible);
            Assert.False(Rally02D.Status.isPurchased);
            Assert.Equal("rally01-d", CarPresetsManager.Get.SelectedPreset.GetLocalSaveKey());
            Assert.Equal(499, EconomyManager.Get.Money);
        }

        [Fact]
        public void ALockedCarShowsItsPopupAndCannotBeBought()
        {
            GarageStart.Run();
            EconomyManager.Get.AddMoney(5000);
            GarageStart.ToGarage();
            // Previous class moves to class A of the car shown first, which cannot be bought.
            GameStart.Press("GarageWindow/prevCarClassButton");
            Assert.Equal(ClassType.A, GarageWindow.Get.currentCarPresetConfig.classType);

            // Even with 5000 money, the action button shows the new car soon notice and never the
            // buy popup, and no money is spent.
            GameStart.Press("GarageWindow/actionButton");

            Assert.True(GenericPopup.Get.Visible);
            Assert.False(BuyCarPopup.Get.Visible);
            Assert.Equal("popup.title.newCarSoon", GarageStart.Text("GenericPopup/titleText"));
            GameStart.Press("GenericPopup/closeButton");
            Assert.Equal("button.locked", GarageStart.Text("BottomBar/southButton/label"));
            Assert.False(GarageWindow.Get.currentCarPresetConfig.Status.isPurchased);
            Assert.Equal(5000, EconomyManager.Get.Money);
        }
    }
}
