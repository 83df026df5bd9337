/*
 * Runs an in-game photo mode. It takes over the shared Cinemachine brain, raises a free-look
 * camera above the gameplay cameras, and turns UI slider positions into lens roll, camera offset,
 * depth-of-field and color-adjustment overrides on a volume profile, plus a tint on a vignette
 * image. Awake records the brain's own blend and update settings and builds the frame options;
 * SetFocusObject must run before Initialize, which reads the focus object. Initialize wires the
 * slider listeners, activates the mode, records the camera's orbit axes as a baseline and resets
 * every control. Each slider handler rescales its slider value linearly into a MinMax range and
 * then hands the raw value back to the option widget.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DRIVE.PhotoMode.Utils;
using DRIVE.Rally.Managers;
using DRIVE.UI.Windows.Options;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace DRIVE.PhotoMode
{
    public class PhotoModeController : MonoBehaviour
    {
        #region Variables

        [SerializeField] private CinemachineFreeLook photoModeCamera;
        [SerializeField] private CinemachineCameraOffset photoModeCameraOffset;
        [SerializeField] private VolumeProfile photoModeVolumeProfile;

        [Header("Photo Mode Settings")]
        [SerializeField] private MinMax viewRoll = new MinMax(-90, 90);
        /// <summary>
        /// Min is larger than max, so the mapping runs backwards: the slider at its minimum gives
        /// offset z = 3, and at its maximum gives -3.
        /// </summary>
        [SerializeField] private MinMax camDist = new MinMax(3, -3);
        [SerializeField] private MinMax focusDistance = new MinMax(0.1f, 20);
        [SerializeField] private MinMax aperture = new MinMax(1, 32);
        [SerializeField] private MinMax exposure = new MinMax(-3, 3);
        [SerializeField] private MinMax contrast = new MinMax(-50, 50);
        [SerializeField] private MinMax saturation = new MinMax(-100, 100);
        [SerializeField] private MinMax vignette = new MinMax(-1, 1);
        [SerializeField] private MinMax verticalArm = new MinMax(-1, 1);
        [SerializeField] private MinMax horizontalArm = new MinMax(-1, 1);
        [Range(1, 25)]
        [SerializeField] private float moveArmSpeed = 5;
        [Range(0.01f, 1f)]
        [SerializeField] private float rotateArmSpeedHorizontal = 0.01f;
        [Range(0.01f, 1f)]
        [SerializeField] private float rotateArmSpeedVertical = 0.01f;

        [Header("UI References")]
        [SerializeField] private GameObject bottomBarElementKeyboard;
        [SerializeField] private HorizontalLayoutGroup bottomBarKeyboardLayout;
        [SerializeField] private GameObject bottomBarElementJoystick;
        [SerializeField] private HorizontalLayoutGroup bottomBarJoystickLayout;
        [SerializeField] private GameObject menusElement;

        [SerializeField] public OptionValueSlider viewRollSlider;
        [SerializeField] public OptionValueSlider camDistanceSlider;
        [SerializeField] private OptionValueSlider focusDistanceSlider;
        [SerializeField] private OptionValueSlider apertureSlider;
        [SerializeField] private OptionValueSlider contrastSlider;
        [SerializeField] private OptionValueSlider exposureSlider;
        [SerializeField] private OptionValueSlider saturationSlider;
        [SerializeField] private OptionValueSlider vignetteSlider;
        [SerializeField] private OptionSlider framesSlider;
        [SerializeField] private Image photoModeVignette;
        [SerializeField] private GameObject photoModeCameraOrbit;
        [SerializeField] private List<GameObject> frameGameObjects;
        
        /// <summary>
        /// Recorded in Awake from the brain's own settings and put back by ProjectCinemachineConfig
        /// when photo mode is turned off.
        /// </summary>
        private CinemachineBrain.UpdateMethod projectCmUpdate;
        private CinemachineBlendDefinition.Style projectCmBlend;
        /// <summary>
        /// Orbit axis values read in Initialize; ResetValues writes them back, so a reset returns
        /// the camera to where it started on entry.
        /// </summary>
        private float photoModeCameraXAxis;
        private float photoModeCameraYAxis;

        private GameObject playerObject;
        private Color vignetteColor;
        private ColorAdjustments colorAdj;
        private DepthOfField dof;

        private LocalizedString localizedString;
        private CinemachineBrain cinemachineBrain;

        #endregion

        private void Awake()
        {
            // GameplayManager.Get and its camera follower must already exist when this component
            // wakes, or this line throws.
            cinemachineBrain = (GameplayManager.Get).CurrentCameraFollower.CameraBrain;
            projectCmBlend = cinemachineBrain.m_DefaultBlend.m_Style;
            projectCmUpdate = cinemachineBrain.m_UpdateMethod;
            // TryGet can leave dof or colorAdj null; the slider handlers try again lazily before
            // they use them.
            photoModeVolumeProfile.TryGet(out dof);
            photoModeVolumeProfile.TryGet(out colorAdj);
            
            // Builds one option per frame object. Index 0 gets the localized "none" label and the
            // others get their index: three frames give "none", "1", "2". The slider range
            // 0..Count-1 then matches frameGameObjects indices directly.
            var list = new List<TextSlider.Option>();
            for (int i = 0; i < frameGameObjects.Count; i++)
            {
                var option = new TextSlider.Option()
                {
                    optionTitle = i == 0 ? localizedString.GetString("settings.option.none") : $"{i}",
                    optionEvent = null
                };
                
                list.Add(option);
            }
            
            framesSlider.options = list.ToArray();
            
            framesSlider.slider.value = 0;
            framesSlider.slider.minValue = 0;
            framesSlider.slider.maxValue = frameGameObjects.Count - 1;
        }

        public void Initialize()
        {
            // playerObject is only set by SetFocusObject, so calling Initialize first throws here.
            photoModeCameraOrbit.transform.position = playerObject.transform.position;
            
            InitializeListeners();

            menusElement.SetActive(true);
            Activate(true);
                
            //Bypassing any camera having 99. Since we should really not bypass the gameplay manager
            photoModeCamera.Priority = 99;
                
            // Read after Activate, so the baseline is the orbit the camera has at the moment photo
            // mode opens.
            photoModeCameraXAxis = photoModeCamera.m_XAxis.Value;
            photoModeCameraYAxis = photoModeCamera.m_YAxis.Value;
            ResetValues();
        }

        public void Activate(bool active)
        {
            // This async method runs synchronously up to its first await, so the brain is switched
            // before this object is shown.
            ProjectCinemachineConfig(active);
            gameObject.SetActive(active);

            if (active)
            {
                // Each control is re-initialized with its current slider value and its handler is
                // re-applied, so the volume overrides and lens match the sliders after a
                // deactivate/activate cycle.
                viewRollSlider.Init(viewRollSlider.slider.value);
                ViewRoll(viewRollSlider);
                
                camDistanceSlider.Init(camDistanceSlider.slider.value);
                CameraDistance(camDistanceSlider);
                
                focusDistanceSlider.Init(focusDistanceSlider.slider.value);
                FocusDistance(focusDistanceSlider);
                
                apertureSlider.Init(apertureSlider.slider.value);
                Aperture(apertureSlider);
                
                contrastSlider.Init(contrastSlider.slider.value);
                Contrast(contrastSlider);
                
                exposureSlider.Init(exposureSlider.slider.value);
                Exposure(exposureSlider);
                
                viewRollSlider.Init(viewRollSlider.slider.value);
                ViewRoll(viewRollSlider);
                
                saturationSlider.Init(saturationSlider.slider.value);
                Saturation(saturationSlider);
                
                vignetteSlider.Init(vignetteSlider.slider.value);
                Vignette(vignetteSlider);
                
                framesSlider.Init((int)framesSlider.slider.value);
                ShowFrame((int)framesSlider.slider.value);
            }
            
            // Falls back to keyboard 0 when no controller has been used yet. Mouse or keyboard
            // shows the keyboard hint bar and any other type shows the joystick bar; when active
            // is false, both bars end up hidden.
            var controller = ReInput.controllers.GetLastActiveController() ?? ReInput.controllers.GetController(ControllerType.Keyboard, 0);
            
            if (controller.type is ControllerType.Mouse or ControllerType.Keyboard)
            {
                bottomBarElementJoystick.SetActive(false);
                bottomBarElementKeyboard.SetActive(active);
            }
            else
            {
                bottomBarElementKeyboard.SetActive(false);
                bottomBarElementJoystick.SetActive(active);
            } 
        }

        private void InitializeListeners()
        {
            // Each control is cleared before it is wired, so repeated Initialize or ToggleUI calls
            // do not stack duplicate handlers.
            viewRollSlider.RemoveAllListeners();
            viewRollSlider.AddListener(v => ViewRoll(viewRollSlider));
            
            camDistanceSlider.RemoveAllListeners();
            camDistanceSlider.AddListener(_ => CameraDistance(camDistanceSlider));
            
            focusDistanceSlider.RemoveAllListeners();
            focusDistanceSlider.AddListener(_ => FocusDistance(focusDistanceSlider));
            
            apertureSlider.RemoveAllListeners();
            apertureSlider.AddListener(_ => Aperture(apertureSlider));
            
            contrastSlider.RemoveAllListeners();
            contrastSlider.AddListener(_ => Contrast(contrastSlider));
            
            exposureSlider.RemoveAllListeners();
            exposureSlider.AddListener(_ => Exposure(exposureSlider));
            
            saturationSlider.RemoveAllListeners();
            saturationSlider.AddListener(_ => Saturation(saturationSlider));
            
            vignetteSlider.RemoveAllListeners();
            vignetteSlider.AddListener(_ => Vignette(vignetteSlider));
            
            framesSlider.slider.onValueChanged.RemoveAllListeners();
            // The frames slider is wired through its underlying Slider event, and the float value
            // is cast to an int index.
            framesSlider.slider.onValueChanged.AddListener(val => ShowFrame((int)val));
        }

        public void ResetCameraPriority()
        {
            // Dropping to 1 lets gameplay cameras with a higher priority take over again.
            photoModeCamera.Priority = 1;
        }

        public void ViewRoll(OptionValueSlider option)
        {
            Slider slider = option.slider;
            // Maps the slider position linearly into the roll range. With a slider spanning -1..1
            // at 0: (0 - -1) / 2 = 0.5, then 0.5 * 180 + -90 = 0 degrees of Dutch. If a slider's
            // min equals its max, the division yields NaN or infinity.
            photoModeCamera.m_Lens.Dutch = (slider.value - slider.minValue) / (slider.maxValue - slider.minValue) * 
                                           (viewRoll.max - viewRoll.min) + viewRoll.min;
            option.UpdateOption(slider.value);
        }
        
        public void CameraDistance(OptionValueSlider option)
        {
            Slider slider = option.slider;
            // With a -1..1 slider at 0 the ratio is 0.5, so z = 0.5 * (-6) + 3 = 0. Moving the
            // slider right pulls the offset toward -3.
            photoModeCameraOffset.m_Offset.z = (slider.value - slider.minValue) / (slider.maxValue - slider.minValue) * 
                                               (camDist.max - camDist.min) + camDist.min;
            option.UpdateOption(slider.value);
        }

        /// <summary>
        /// Moves the offset along y and x at moveArmSpeed times the input magnitude, using unscaled
        /// time so it still moves while the game's time scale is 0. The bound is checked before
        /// each step, so one step can pass the limit. At 5 units/s, full input and 60 fps, a step
        /// is about 0.083, so y = 0.99 becomes about 1.073.
        /// </summary>
        public void CraneCamera(Vector2 value)
        {
            if (value.y < 0)
            {
                if (photoModeCameraOffset.m_Offset.y > verticalArm.min)
                    photoModeCameraOffset.m_Offset.y -= (moveArmSpeed * Mathf.Abs(value.y)) * Time.unscaledDeltaTime;
            }
            else if (value.y > 0)
            {
                if (photoModeCameraOffset.m_Offset.y < verticalArm.max)
                    photoModeCameraOffset.m_Offset.y += (moveArmSpeed * Mathf.Abs(value.y)) * Time.unscaledDeltaTime;
            }

            if (value.x < 0)
            {
                if (photoModeCameraOffset.m_Offset.x > horizontalArm.min)
                    photoModeCameraOffset.m_Offset.x -= (moveArmSpeed * Mathf.Abs(value.x)) * Time.unscaledDeltaTime;
            }
            else if (value.x > 0)
            {
                if (photoModeCameraOffset.m_Offset.x < horizontalArm.max)
                    photoModeCameraOffset.m_Offset.x += (moveArmSpeed * Mathf.Abs(value.x)) * Time.unscaledDeltaTime;
            }
        }

        public void RotateCamera(Vector2 value)
        {
            // The horizontal input is negated so the orbit turns the way the stick is pushed.
            photoModeCamera.m_XAxis.Value += -value.x * rotateArmSpeedHorizontal;
            // Vertical input is applied with its sign unchanged, unlike the horizontal axis.
            photoModeCamera.m_YAxis.Value += value.y * rotateArmSpeedVertical;
        }

        public void FocusDistance(OptionValueSlider option)
        {
            Slider slider = option.slider;

            // If the profile has no DepthOfField component, dof stays null and the Override call
            // below throws.
            if (dof == null)
                photoModeVolumeProfile.TryGet(out dof);

            // With a -1..1 slider at 0, focus distance = 0.5 * 19.9 + 0.1 = 10.05.
            dof.focusDistance.Override((slider.value - slider.minValue) / (slider.maxValue - slider.minValue) * 
                                       (focusDistance.max - focusDistance.min) + focusDistance.min);
            
            option.UpdateOption(slider.value);
        }

        public void Aperture(OptionValueSlider option)
        {
            Slider slider = option.slider;

            if (dof == null)
                photoModeVolumeProfile.TryGet(out dof);

            // With a -1..1 slider at 0, aperture = 0.5 * 31 + 1 = 16.5.
            dof.aperture.Override((slider.value - slider.minValue) / (slider.maxValue - slider.minValue) * 
                                  (aperture.max - aperture.min) + aperture.min);
            
            option.UpdateOption(slider.value);
        }
        
        public void Exposure(OptionValueSlider option)
        {
            Slider slider = option.slider;

            if (colorAdj == null)
                photoModeVolumeProfile.TryGet(out colorAdj);
            
            // Exposure, contrast and saturation share the one ColorAdjustments component, looked
            // up lazily in the same way; the exposure override is in stops, -3..3 by default.
            colorAdj.postExposure.Override((slider.value - slider.minValue) / (slider.maxValue - slider.minValue) * 
                                           (exposure.max - exposure.min) + exposure.min);
            option.UpdateOption(slider.value);
        }
        
        public void Contrast(OptionValueSlider option)
        {
            Slider slider = option.slider;

            if (colorAdj == null)
                photoModeVolumeProfile.TryGet(out colorAdj);

            // With a -1..1 slider at 0, contrast = 0.5 * 100 - 50 = 0, the neutral value.
            colorAdj.contrast.Override((slider.value - slider.minValue) / (slider.maxValue - slider.minValue) * 
                                       (contrast.max - contrast.min) + contrast.min);
            option.UpdateOption(slider.value);
        }
        
        public void Saturation(OptionValueSlider option)
        {
            Slider slider = option.slider;

            if (colorAdj == null)
                photoModeVolumeProfile.TryGet(out colorAdj);

            colorAdj.saturation.Override((slider.value - slider.minValue) / (slider.maxValue - slider.minValue) * 
                                         (saturation.max - saturation.min) + saturation.min);
            option.UpdateOption(slider.value);
        }
        
        public void Vignette(OptionValueSlider option)
        {
            Slider slider = option.slider;

            // The sign test uses the raw slider value while the alpha uses the mapped value; the
            // two agree when the slider range is centered on 0, as vignette's -1..1 is. A -1..1
            // slider at -0.5 maps to -0.5, giving black at alpha 0.5; at 0 the alpha is 0 and the
            // tint is invisible.
            vignetteColor = slider.value > 0 ? Color.white : Color.black;
            vignetteColor.a = Mathf.Abs((slider.value - slider.minValue) / (slider.maxValue - slider.minValue) * 
                                        (vignette.max - vignette.min) + vignette.min);
            photoModeVignette.color = vignetteColor;
            option.UpdateOption(slider.value);
        }

        public void ResetValues()
        {
            // Sets every slider to raw 0, which Unity clamps into each slider's own range. The
            // handlers are then called explicitly because a slider already at 0 fires no change
            // event.
            apertureSlider.slider.value = 0;
            exposureSlider.slider.value = 0;
            contrastSlider.slider.value = 0;
            saturationSlider.slider.value = 0;
            vignetteSlider.slider.value = 0;
            camDistanceSlider.slider.value = 0;
            focusDistanceSlider.slider.value = 0;
            viewRollSlider.slider.value = 0;
            
            Aperture(apertureSlider);
            Exposure(exposureSlider);
            Contrast(contrastSlider);
            Saturation(saturationSlider);
            Vignette(vignetteSlider);
            CameraDistance(camDistanceSlider);
            FocusDistance(focusDistanceSlider);
            ViewRoll(viewRollSlider);
            // Index 0 is the "none" entry, so no frame border is shown after a reset.
            ShowFrame(0);
            
            // Before the first Initialize these fields are still 0, so a reset at that point sets
            // both axes to 0.
            photoModeCamera.m_XAxis.Value = photoModeCameraXAxis;
            photoModeCamera.m_YAxis.Value = photoModeCameraYAxis;
        }
        
        public void ToggleUI()
        {
            // The bottom bar follows the menus' new visibility, chosen by the same device check as
            // Activate.
            bool shouldActivate = !menusElement.activeSelf;
            var controller = ReInput.controllers.GetLastActiveController() ?? ReInput.controllers.GetController(ControllerType.Keyboard, 0);
            
            if (controller.type is ControllerType.Mouse or ControllerType.Keyboard)
            {
                bottomBarElementJoystick.SetActive(false);
                bottomBarElementKeyboard.SetActive(shouldActivate);
            }
            else
            {
                bottomBarElementKeyboard.SetActive(false);
                bottomBarElementJoystick.SetActive(shouldActivate);
            }
            
            menusElement.SetActive(shouldActivate);

            // Listeners are rewired only when the menus are being shown and this component is
            // active.
            if (shouldActivate && isActiveAndEnabled)
                InitializeListeners();
        }

        private void OnApplicationQuit()
        {
            // Puts the sliders, volume overrides and camera axes back to their reset values when
            // the application quits.
            ResetValues();
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. It sets the brain to ignore time scale,
        /// sets the default blend to a zero-time cut while active, and hides the children of every
        /// "Ghost"-tagged object. After one PostLateUpdate yield it restores the blend time, but
        /// the Cut style stays until deactivation puts back the recorded style.
        /// </summary>
        public async void ProjectCinemachineConfig(bool active)
        {
            cinemachineBrain.m_IgnoreTimeScale = active;
            cinemachineBrain.m_UpdateMethod = active ? CinemachineBrain.UpdateMethod.SmartUpdate : projectCmUpdate;
            foreach (var ghost in GameObject.FindGameObjectsWithTag("Ghost"))
                foreach(Transform c in ghost.transform)
                    c.gameObject.SetActive(!active);
            
            // Kept so the blend duration can be restored once the cut has been processed, one
            // frame later.
            var defaultTime = cinemachineBrain.m_DefaultBlend.m_Time;
            
            cinemachineBrain.m_DefaultBlend.m_Time = 0;
            cinemachineBrain.m_DefaultBlend.m_Style = active ? CinemachineBlendDefinition.Style.Cut : projectCmBlend;
            
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
            cinemachineBrain.m_DefaultBlend.m_Time = defaultTime;
        }
        
        /// <summary>
        /// Moves the orbit pivot to the player's position once; it does not follow the player
        /// afterwards.
        /// </summary>
        public void SetFocusObject(GameObject player)
        {
            playerObject = player;
            photoModeCameraOrbit.transform.position = playerObject.transform.position;
        }

        public void ShowFrame(int index)
        {
            // Every frame is hidden before the chosen one is shown, so at most one frame is
            // visible. An index outside frameGameObjects throws.
            foreach(var frame in frameGameObjects)
                frame.SetActive(false);
            
            frameGameObjects[index].SetActive(true);
            
            framesSlider.UpdateOption(index);
        }

        /// <summary>
        /// Uses the same device check as Activate but ties bar visibility to the menus, so it can
        /// be called when the input device changes without changing whether the menus are shown.
        /// </summary>
        public void UpdateBottomBar()
        {
            var controller = ReInput.controllers.GetLastActiveController() ?? ReInput.controllers.GetController(ControllerType.Keyboard, 0);
            
            if (controller.type is ControllerType.Mouse or ControllerType.Keyboard)
            {
                bottomBarElementJoystick.SetActive(false);
                bottomBarElementKeyboard.SetActive(menusElement.activeSelf);
            }
            else
            {
                bottomBarElementKeyboard.SetActive(false);
                bottomBarElementJoystick.SetActive(menusElement.activeSelf);
            }   
        }

        public async UniTask RebuildBottomBarLayouts()
        {
            // The joystick bar is rebuilt first, and the keyboard bar only after that rebuild's
            // frame wait has finished.
            await RebuildLayout(bottomBarElementJoystick.transform as RectTransform, bottomBarJoystickLayout);
            await RebuildLayout(bottomBarElementKeyboard.transform as RectTransform, bottomBarKeyboardLayout);
        }
        
        /// <summary>
        /// Forces a layout rebuild, waits until the end of the frame so child sizes settle, and
        /// rebuilds again. It then toggles the layout component off and on so the layout group
        /// recalculates.
        /// </summary>
        internal static async UniTask RebuildLayout(RectTransform rect, Behaviour layout)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            
            layout.enabled = false;
            layout.enabled = true;
        }
    }
    
    /// <summary>
    /// Serializable so these events can be assigned in the Unity inspector; this one passes the
    /// triggering InputDevice.
    /// </summary>
    [Serializable]
    public class PhotoModeDeviceEvent : UnityEvent<InputDevice> { }
    
    /// <summary>
    /// Parameterless counterpart, also serializable for the inspector.
    /// </summary>
    [Serializable]
    public class PhotoModeButtonEvent : UnityEvent { }
}
