/*
 * Options page for choosing which controller's bindings to remap and for resetting them. Show
 * builds the controller selector and subscribes to controller changes, which rebuild the selector;
 * Hide removes that subscription, so the two calls must be paired. Choosing an option hands that
 * controller to controlRemapping. The reset button raises a reset event carrying the selected
 * controller's type.
 */
using DRIVE.Metagame.Core;
using static DRIVE.PhotoMode.Utils.TextSlider;
using DRIVE.UI.Navigation;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Windows.Options.Remapping;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Options
{
    public class ControlsSettingsContent : SettingsContent
    {
        public OptionSlider InputModeSlider { get { return inputModeSlider; } }

        [SerializeField]
        private OptionSlider inputModeSlider;


        public Button ResetMappingButton { get { return resetMappingButton.Button; } }

        [SerializeField]
        private GamepadButton resetMappingButton;

        [SerializeField]
        private ControlRemapping controlRemapping;

        private LocalizedString inputString;


        public override void Show()
        {
            base.Show();

            Insta.Init(this);
            InitializeInputModes();

            // Subscribed here and removed in Hide; a second Show without a Hide in between would
            // add a second handler.
            RewiredGlyphManager.ControllerChanged += OnControllerChanged;
            Load();
        }

        public override void Hide()
        {
            base.Hide();

            RewiredGlyphManager.ControllerChanged -= OnControllerChanged;
        }

        /// <summary>
        /// Lists every controller except mice. Example: keyboard, mouse and gamepad, with the
        /// gamepad used last, give the options keyboard and gamepad with index 1 selected, because
        /// skipped mice don't advance currentIndex. With no last active controller, keyboard 0 is
        /// the target; if the target isn't listed, index 0 stays selected.
        /// </summary>
        private void InitializeInputModes()
        {
            var options = new List<Option>();

            var lastController = Rewired.ReInput.controllers.GetLastActiveController() ?? Rewired.ReInput.controllers.GetController(Rewired.ControllerType.Keyboard, 0);
            int currentIndex = 0, selectedIndex = 0;
            foreach (var controller in Rewired.ReInput.controllers.Controllers)
            {
                if (controller.type != Rewired.ControllerType.Mouse)
                {
                    Option option = new Option()
                    {
                        optionTitle = controller.hardwareName,
                        optionEvent = new UnityEngine.Events.UnityEvent()
                    };

                    option.optionEvent.AddListener(() => controlRemapping.OnControllerSelected(controller));

                    if (lastController == controller)
                        selectedIndex = currentIndex;

                    options.Add(option);

                    currentIndex++;
                }
            }

            inputModeSlider.options = options.ToArray();
            // Slider positions map one to one onto option indices.
            inputModeSlider.slider.maxValue = inputModeSlider.options.Length - 1;

            inputModeSlider.slider.value = selectedIndex;
            inputModeSlider.UpdateOption(inputModeSlider.slider.value);

            inputModeSlider.Init(selectedIndex);

            resetMappingButton.Button.onClick.RemoveAllListeners();

            // SelectedController is read when the button is clicked, so the reset applies to
            // whichever controller is selected at that moment.
            resetMappingButton.Button.onClick.AddListener(() =>
            {
                controller.RaiseEvent(new OptionsWindow.ResetMappingEvent(controlRemapping.SelectedController.type));
            });
        }

        public override void Load()
        {
        }

        /// <summary>
        /// Gives controlRemapping this page. Load stays empty because the selector is rebuilt from
        /// the live controllers on each Show.
        /// </summary>
        public override void Init()
        {
            controlRemapping.Init(this);
        }
        public override Selectable GetSelectableElement()
        {
            return inputModeSlider.slider;
        }

        private void OnControllerChanged()
        {
            InitializeInputModes();
        }



        [InstaBind]
        private Controller controller;
    }
}
