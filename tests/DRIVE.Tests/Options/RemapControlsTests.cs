/*
 * Remaps keyboard bindings from the options window's controls page and checks them in the input
 * system's live maps, in the saved user data file and after a quit and a new start. Key reads the
 * player's default keyboard map and returns the key bound to an action for one axis direction. Row
 * and Shown give a row's name and the key label it displays, and Remap presses a row's field and
 * then a key. A row listens for a key only after its field is pressed, and while it listens the
 * keyboard's Submit binding is taken from the menus.
 */
using System.Linq;
using DRIVE.Start;
using Rewired;
using Rewired.StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Options
{
    /// <summary>The controls page: an action's key remapped, the maps saved, kept at the next
    /// start, and the defaults brought back.</summary>
    public class RemapControlsTests : EngineTest
    {
        private static KeyboardKeyCode Key(string action, Pole pole = Pole.Positive)
        {
            var map = ReInput.players.GetPlayer(0).controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
            // First throws when the action has no element on that pole, so an unbound action fails
            // here.
            return map.ElementMapsWithAction(ReInput.mapping.GetActionId(action)).First(m => m.axisContribution == pole).keyCode;
        }

        private static string Row(int index) => Boot.Find("controlRemapping/rowsParent").transform.GetChild(index).name;

        private static string Shown(string row) => Boot.Find("rowsParent/" + row + "/unknownKeyCapText").GetComponent<TMP_Text>().text;

        /// <summary>Presses the row's field, then the key the player binds.</summary>
        private static void Remap(string row, KeyboardKeyCode key)
        {
            GameStart.Press("rowsParent/" + row + "/button");
            // The waits let the row start listening before the key and finish capturing after it;
            // by 0.2 s the status text already shows, as the last test checks.
            EngineLoop.RunSeconds(0.2f);
            InputSimulator.PressKey(key);
            EngineLoop.RunSeconds(0.3f);
        }

        private static void OpenControls()
        {
            OptionsScene.OpenSettings();
            GameStart.Press("OptionsWindow/canvasObject/controlsButton");
        }

        [Fact]
        public void RemappedKeyIsSavedKeptAtTheNextStartAndResetBringsBackTheDefaults()
        {
            OptionsScene.OpenFromMainMenu();
            GameStart.Press("OptionsWindow/canvasObject/controlsButton");
            // The first five rows are W, S, A, D and Space, in this order; row 0 is
            // Acceleration's.
            Assert.Equal(new[] { "W", "S", "A", "D", "Space" }, Enumerable.Range(0, 5).Select(Row));

            Remap("W", KeyboardKeyCode.UpArrow);

            Assert.Equal(KeyboardKeyCode.UpArrow, Key("Acceleration"));
            Assert.Equal("Up Arrow", Shown(Row(0)));
            // The saved maps file holds the new key's numeric code as an element identifier.
            Assert.Contains("\"elementIdentifierId\": " + (int)KeyboardKeyCode.UpArrow,
                System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "RewiredUserData.json")));

            GameStart.Quit();
            OptionsScene.Start();
            OpenControls();
            Assert.Equal(KeyboardKeyCode.UpArrow, Key("Acceleration"));
            Assert.Equal("Up Arrow", Shown(Row(0)));

            GameStart.Press("resetMappingButton/button");
            // The reset asks first; submitting the generic popup brings W back.
            GameStart.Press("GenericPopup/submitButton");
            Assert.Equal(KeyboardKeyCode.W, Key("Acceleration"));

            GameStart.Quit();
            OptionsScene.Start();
            OptionsScene.OpenSettings();
            Assert.Equal(KeyboardKeyCode.W, Key("Acceleration"));
        }

        [Fact]
        public void ClosingOptionsWhileAKeyIsCapturedGivesTheMenuItsInputBack()
        {
            OptionsScene.OpenFromMainMenu();
            GameStart.Press("OptionsWindow/canvasObject/controlsButton");
            GameStart.Press("rowsParent/W/button");
            EngineLoop.RunSeconds(0.2f);

            // Closing the options mid-capture must still give back the menus' Submit key, which
            // the listening row had removed.
            GameStart.Press("TopBar/eastButton/button");

            var maps = ReInput.players.GetPlayer(0).controllers.maps;
            Assert.NotEmpty(maps.ElementMapsWithAction(ReInput.controllers.Keyboard, ReInput.mapping.GetActionId("Submit"), true));
        }

        [Fact]
        public void AKeyAnotherActionUsesIsSwappedWithIt()
        {
            OptionsScene.OpenFromMainMenu();
            GameStart.Press("OptionsWindow/canvasObject/controlsButton");

            // S already belongs to Brakes, so the two actions swap: Acceleration gets S and Brakes
            // gets W, shown on row 1.
            Remap("W", KeyboardKeyCode.S);

            Assert.Equal(KeyboardKeyCode.S, Key("Acceleration"));
            Assert.Equal(KeyboardKeyCode.W, Key("Brakes"));
            Assert.Equal("W", Shown(Row(1)));
        }

        [Fact]
        public void WhileARowListensTheMenusIgnoreInputAndWithoutAKeyTheBindingStays()
        {
            OptionsScene.OpenFromMainMenu();
            GameStart.Press("OptionsWindow/canvasObject/controlsButton");
            var maps = ReInput.players.GetPlayer(0).controllers.maps;
            var submit = ReInput.mapping.GetActionId("Submit");

            GameStart.Press("rowsParent/W/button");
            EngineLoop.RunSeconds(0.2f);
            Assert.True(Boot.Find("controlRemapping/statusUIText").activeSelf);
            Assert.Empty(maps.ElementMapsWithAction(ReInput.controllers.Keyboard, submit, true));

            // With no key pressed for 5.2 s more, the row stops listening, Submit is bound again
            // and the old binding stays.
            EngineLoop.RunSeconds(5.2f);

            Assert.False(Boot.Find("controlRemapping/statusUIText").activeSelf);
            Assert.NotEmpty(maps.ElementMapsWithAction(ReInput.controllers.Keyboard, submit, true));
            Assert.Equal(KeyboardKeyCode.W, Key("Acceleration"));
        }
    }
}
