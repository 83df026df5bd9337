/*
 * Lets player 0 rebind actions on the selected controller through Rewired's InputMapper. Init
 * builds one row per MapDefinition from the controllerConfig entry that matches the controller
 * type. RedrawUI gives each row a click handler, and a click starts listening after a short delay.
 * While listening, the UI map category is disabled, and it is enabled again once the mapper stops.
 * Each successful mapping redraws the rows and saves through the user data store. Navigation
 * between the rows, the input-mode slider and the reset button needs the ControlsSettingsContent
 * passed to Init.
 */
using Rewired;
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine.Serialization;
using Controller = Rewired.Controller;

namespace DRIVE.UI.Windows.Options.Remapping
{
    public class ControlRemapping : MonoBehaviour
    {
        [SerializeField] private RectTransform rowsParent;
        [SerializeField] private ControlSettingElement rowPrefab;

        /// <summary>
        /// Keeps configuration that was serialized under the older field name "targetRows".
        /// </summary>
        [FormerlySerializedAs("targetRows")] [SerializeField]
        private List<ControllerConfig> controllerConfig = new();

        private List<ControlSettingElement> rows = new();
        private readonly InputMapper inputMapper = new InputMapper();
        private const string UICategory = "UI";
        public TMP_Text controllerNameUIText;
        public GameObject statusUIText;

        private ControlsSettingsContent settingsContent;

        private static Player Player => ReInput.players.GetPlayer(0);

        public Controller SelectedController { get; private set; }


        /// <summary>
        /// Does nothing until Rewired is ready. Listening times out after 5 seconds, mouse X/Y
        /// movement cannot become a binding, and conflicts are resolved by replacing and swapping.
        /// OnDisable removes all mapper listeners, so subscribing again on each enable does not
        /// stack handlers.
        /// </summary>
        private void OnEnable()
        {
            if (!ReInput.isReady) return;
            inputMapper.options.timeout = 5f;
            inputMapper.options.ignoreMouseXAxis = true;
            inputMapper.options.ignoreMouseYAxis = true;
            inputMapper.options.defaultActionWhenConflictFound = InputMapper.ConflictResponse.ReplaceAndSwap;
            ReInput.ControllerConnectedEvent += OnControllerChanged;
            ReInput.ControllerDisconnectedEvent += OnControllerChanged;
            inputMapper.InputMappedEvent += OnInputMapped;
            inputMapper.StoppedEvent += OnStopped;

            RedrawUI();
        }


        private void OnDisable()
        {
            inputMapper.Stop();
            inputMapper.RemoveAllEventListeners();
            ReInput.ControllerConnectedEvent -= OnControllerChanged;
            ReInput.ControllerDisconnectedEvent -= OnControllerChanged;
        }

        /// <summary>
        /// Passing null keeps the previously stored content, which lets SetSelectedController
        /// rebuild the rows through a plain Init(). With no controller selected yet, the first
        /// Rewired controller is used. Old rows are destroyed and new ones created before the
        /// method waits until the end of the frame to wire navigation and listeners.
        /// </summary>
        public async void Init(ControlsSettingsContent content = null)
        {
            if (content != null)
            {
                settingsContent = content;
            }

            SelectedController ??= ReInput.controllers.Controllers[0];

            foreach (Transform child in rowsParent)
                if (child.GetComponent<ControlSettingElement>())
                    Destroy(child.gameObject);

            rows = new List<ControlSettingElement>();
            // When no config matches the controller type, no rows are created.
            var config = controllerConfig.FirstOrDefault(c => c.controllerType == SelectedController.type);
            if (config != null)
            {
                foreach (var mapDefinition in config.mapDefinitions)
                {
                    CreateUIRow(mapDefinition);
                }
            }

            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            UpdateNavigation();
            RedrawUI();
        }

        private void CreateUIRow(MapDefinition mapDefinition)
        {
            // The row is parented without keeping world position, and its scale is forced back to
            // one.
            var row = Instantiate(rowPrefab, rowsParent, false);
            row.transform.localScale = Vector3.one;
            row.transform.SetAsLastSibling();
            row.Setup(mapDefinition, SelectedController);
            rows.Add(row);
        }

        private void RedrawUI()
        {
            if (SelectedController == null)
            {
                ClearUI();
                return;
            }

            controllerNameUIText.text = SelectedController.name;
            var index = 0;
            // Select is lazy and index grows inside the loop, so each step yields rows in order.
            // index1 gives each click closure its own position.
            foreach (var row in rows.Select(_ => rows[index]))
            {
                // Old listeners are removed first, so repeated redraws do not stack click handlers
                // on a row.
                row.RemoveAllListeners();

                var index1 = index;
                row.Init(() => OnInputFieldClicked(rows[index1]), SelectedController);
                index++;
            }
        }

        private void ClearUI()
        {
            controllerNameUIText.text = (SelectedController == null) || (SelectedController.type == ControllerType.Joystick)
                ? "No joysticks attached"
                : string.Empty;
            foreach (var row in rows)
                row.Clear();
        }

        /// <summary>
        /// Rebuilds when no controller was selected or when the type or id changes. Example:
        /// switching between two joysticks of the same type still rebuilds, because their ids
        /// differ. Passing the current controller again changes nothing. The mapper is stopped
        /// first, so no listen keeps targeting the old map.
        /// </summary>
        private void SetSelectedController(Controller controller)
        {
            var doInit = false;
            if (SelectedController == null || controller.type != SelectedController.type) doInit = true;
            var prevControllerId = SelectedController?.id ?? -1;
            SelectedController = controller;
            if (SelectedController.id != prevControllerId) doInit = true;
            if (doInit)
            {
                inputMapper.Stop();

                Init();
            }
        }

        public void OnControllerSelected(Controller controller)
        {
            SetSelectedController(controller);

            RedrawUI();
        }

        /// <summary>
        ///     Start input mapping for the given action and Element exactly as created in the InputManager.
        /// </summary>
        private void OnInputFieldClicked(ControlSettingElement element)
        {
            if (SelectedController == null) return;

            StartCoroutine(StartListeningDelayed(element));
        }

        /// <summary>
        /// Waits 0.15 s of unscaled time, so the delay passes even while the game's time scale is
        /// 0.
        /// </summary>
        private System.Collections.IEnumerator StartListeningDelayed(ControlSettingElement element)
        {
            yield return new WaitForSecondsRealtime(.15f);
            // Uses player 0's map in category "Default" with layout "Default" for this controller.
            var controllerMap = ReInput.players.GetPlayer(0).controllers.maps.GetMap(SelectedController.type,
                SelectedController.id, "Default", "Default");


            // Finds the existing binding for this action that displays in this axis range. When
            // there is none, -1 is passed as the id of the element map to replace.
            var response = controllerMap
                .ElementMapsWithAction(element.action.id)
                .FirstOrDefault(aem => aem.ShowInField(element.AxisRange));

            inputMapper.Start(new InputMapper.Context
            {
                actionId = element.action.id,
                controllerMap = controllerMap,
                actionRange = element.AxisRange,
                actionElementMapToReplace = controllerMap.GetElementMap(response?.id ?? -1)
            });

            // UI-category maps stay disabled while listening, so the pressed input does not also
            // drive menu navigation.
            Player.controllers.maps.SetMapsEnabled(false, UICategory);

            statusUIText.SetActive(true);
        }

        private void OnControllerChanged(ControllerStatusChangedEventArgs args)
        {
            SetSelectedController(SelectedController);
        }

        private void OnInputMapped(InputMapper.InputMappedEventData data)
        {
            RedrawUI();
            if (ReInput.userDataStore != null) ReInput.userDataStore.Save();
        }

        /// <summary>
        /// A coroutine cannot start on an inactive object, so the UI maps are re-enabled
        /// immediately when this component is inactive.
        /// </summary>
        private void OnStopped(InputMapper.StoppedEventData data)
        {
            statusUIText.SetActive(false);
            if (isActiveAndEnabled) StartCoroutine(EnableDelayed());
            else Player.controllers.maps.SetMapsEnabled(true, UICategory);
        }

        System.Collections.IEnumerator EnableDelayed()
        {
            yield return new WaitForSecondsRealtime(.15f);
            Player.controllers.maps.SetMapsEnabled(true, UICategory);
        }
        
        /// <summary>
        /// Needs settingsContent from an earlier Init(content). Trace with 3 rows: the slider goes
        /// up to row 2 and down to row 0; the reset button goes up to the slider and down to row 0;
        /// row 0 goes up to the slider and down to row 1; row 1 sits between rows 0 and 2; row 2
        /// goes up to row 1 and down to the slider.
        /// </summary>
        void UpdateNavigation()
        {
            var sliderInputMode = settingsContent.InputModeSlider.slider;
            var resetButton = settingsContent.ResetMappingButton;
            if (rows.Count == 0) return;
            
            // Up and down navigation wraps between the input-mode slider and the first and last
            // rows. This needs at least one row and the settings content set through Init.
            settingsContent.InputModeSlider.slider.navigation = GetNavigation(sliderInputMode, rows[0].Button, rows[rows.Count-1].Button);
            settingsContent.ResetMappingButton.navigation = GetNavigation(resetButton, rows[0].Button, sliderInputMode);
            
            for (int i = 0; i < (rows.Count - 1); i++)
            {
                rows[i].Button.navigation = GetNavigation(rows[i].Button, rows[i + 1].Button, i == 0 ? sliderInputMode : rows[i - 1].Button);
            }
            rows[rows.Count - 1].Button.navigation = GetNavigation(rows[rows.Count-1].Button, sliderInputMode, rows.Count > 1 ? rows[rows.Count-2].Button : sliderInputMode);
        }

        /// <summary>
        /// Navigation is a struct, so a modified copy is returned for the caller to assign back.
        /// Left and right are cleared, so horizontal input does not leave the column.
        /// </summary>
        UnityEngine.UI.Navigation GetNavigation(UnityEngine.UI.Selectable currentElement, UnityEngine.UI.Selectable downElement, UnityEngine.UI.Selectable upElement)
        {
            var navigation = currentElement.navigation;
            navigation.mode = UnityEngine.UI.Navigation.Mode.Explicit;
            navigation.selectOnUp = upElement;
            navigation.selectOnDown = downElement;
            navigation.selectOnRight = null;
            navigation.selectOnLeft = null;
            
            return navigation;
        }
    }
}
