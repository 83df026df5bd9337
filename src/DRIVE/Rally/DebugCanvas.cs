/*
 * Shows a tuning panel that pauses the game while sliders edit the current car's suspension,
 * downforce, differential and mass. Releasing player 0's "Debug" button reaches DebugToggle, which
 * flips the panel. Opening the panel gets the car controller from a GameplayManager on the same
 * object and copies that car's physics values into the sliders. It then subscribes each slider to
 * a setter that writes back into that physics setup. Closing restores normal time and drops the
 * slider listeners, and Update refreshes the numeric labels only while the panel is shown.
 */
using DRIVE.CarSetups.Definitions.Physics;
using DRIVE.Rally.Car;
using DRIVE.Rally.Managers;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.Rally
{
    public class DebugCanvas : MonoBehaviour
    {
        /// <summary>
        /// Looked up on this same GameObject in Awake, so this component needs a GameplayManager
        /// beside it.
        /// </summary>
        private GameplayManager gameplayManager;
        /// <summary>
        /// Captured each time the panel opens, and the setters write into these, so edits go to the
        /// car that was current when the panel opened.
        /// </summary>
        private CarController carController;
        private CarPhysicsSetup carPhysicsSetup;

        [Header("Setup")]
        [SerializeField]
        private GameObject debugCanvas;

        [Header("Sliders")]
        [SerializeField]
        private Slider springForce;
        [SerializeField]
        private Text springForceValue;

        [Space(3.0f)]
        [SerializeField]
        private Slider bumpForce;
        [SerializeField]
        private Text bumpForceValue;

        [Space(3.0f)]
        [SerializeField]
        private Slider reboundForce;
        [SerializeField]
        private Text reboundForceValue;

        [Space(3.0f)]
        [SerializeField]
        private Slider springLength;
        [SerializeField]
        private Text springLengthValue;

        [Space(3.0f)]
        [SerializeField]
        private Slider downForce;
        [SerializeField]
        private Text downForceValue;

        [Space(3.0f)]
        [SerializeField]
        private Slider centrifugalForce;
        [SerializeField]
        private Text centrifugalValue;

        [Space(3.0f)]
        [SerializeField]
        private Slider frontDifferential;
        [SerializeField]
        private Text frontDifferentialValue;

        [Space(3.0f)]
        [SerializeField]
        private Slider carMass;
        [SerializeField]
        private Text carMassValue;

        private Player player;

        private void Awake()
        {
            gameplayManager = GetComponent<GameplayManager>();

            player = ReInput.players.GetPlayer(0);
            player.AddInputEventDelegate(DebugToggle, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Debug");
        }

        private void OnDestroy()
        {
            player.RemoveInputEventDelegate(DebugToggle);
        }

        private void Update()
        {
            // activeSelf reads only this object's own flag, so a canvas hidden by an inactive
            // parent still refreshes.
            if (!debugCanvas.activeSelf)
            {
                return;
            }

            // F0 rounds to whole numbers, while spring length and front differential use F3, so
            // 0.35 shows as 0.350.
            springForceValue.text = springForce.value.ToString("F0");
            bumpForceValue.text = bumpForce.value.ToString("F0");
            reboundForceValue.text = reboundForce.value.ToString("F0");
            springLengthValue.text = springLength.value.ToString("F3");
            downForceValue.text = downForce.value.ToString("F0");
            centrifugalValue.text = centrifugalForce.value.ToString("F0");
            frontDifferentialValue.text = frontDifferential.value.ToString("F3");
            carMassValue.text = carMass.value.ToString("F0");
        }

        private void DebugToggle()
        {
            // activeSelf is read again after the flip, so the branch below acts on the state just
            // set.
            debugCanvas.SetActive(!debugCanvas.activeSelf);

            if (!debugCanvas.activeSelf)
            {
                Time.timeScale = 1.0f;
                // This clears every listener added in code, including those added on the last
                // open, so reopening does not stack duplicate setters.
                springForce.onValueChanged.RemoveAllListeners();
                bumpForce.onValueChanged.RemoveAllListeners();
                reboundForce.onValueChanged.RemoveAllListeners();
                springLength.onValueChanged.RemoveAllListeners();
                downForce.onValueChanged.RemoveAllListeners();
                centrifugalForce.onValueChanged.RemoveAllListeners();
                frontDifferential.onValueChanged.RemoveAllListeners();
                carMass.onValueChanged.RemoveAllListeners();
            }
            else
            {
                // A time scale of zero pauses time-scaled simulation while values are edited.
                Time.timeScale = 0.0f;
                carController = gameplayManager.CurrentCarController;
                carPhysicsSetup = carController.GetCurrentCarPhysics();

                // Each value is loaded before its listener is added, so loading does not call the
                // setter back. The slider's own min and max may clamp the loaded value.
                springForce.value = carPhysicsSetup.springForce;
                springForce.onValueChanged.AddListener(delegate
                {
                    SetSpringForce();
                });

                bumpForce.value = carPhysicsSetup.bumpForce;
                bumpForce.onValueChanged.AddListener(delegate
                {
                    SetBumpForce();
                });

                reboundForce.value = carPhysicsSetup.reboundForce;
                reboundForce.onValueChanged.AddListener(delegate
                {
                    SetReboundForce();
                });
                
                springLength.value = carPhysicsSetup.springLength;
                springLength.onValueChanged.AddListener(delegate
                {
                    SetSpringLength();
                });

                downForce.value = carPhysicsSetup.downForce;
                downForce.onValueChanged.AddListener(delegate
                {
                    SetDownForceLength();
                });

                // The centrifugal slider and label edit springForceCoefficient, not a separate
                // field.
                centrifugalForce.value = carPhysicsSetup.springForceCoefficient;
                centrifugalForce.onValueChanged.AddListener(delegate
                {
                    SetCentrifugalLength();
                });

                frontDifferential.value = carPhysicsSetup.frontDifferential;
                frontDifferential.onValueChanged.AddListener(delegate
                {
                    SetFrontDifferential();
                });

                // Mass is read from and written to the controller rather than the physics setup.
                carMass.value = carController.GetMass();
                carMass.onValueChanged.AddListener(delegate
                {
                    SetCarMass();
                });
            }

        }

        private void SetSpringForce()
        {
            carPhysicsSetup.springForce = springForce.value;
        }

        private void SetBumpForce()
        {
            carPhysicsSetup.bumpForce = bumpForce.value;
        }

        private void SetReboundForce()
        {
            carPhysicsSetup.reboundForce = reboundForce.value;
        }

        private void SetSpringLength()
        {
            carPhysicsSetup.springLength = springLength.value;
        }

        private void SetDownForceLength()
        {
            carPhysicsSetup.downForce = downForce.value;
        }

        private void SetCentrifugalLength()
        {
            carPhysicsSetup.springForceCoefficient = centrifugalForce.value;
        }
        private void SetFrontDifferential()
        {
            carPhysicsSetup.frontDifferential = frontDifferential.value;
        }

        private void SetCarMass()
        {
            // Mass goes through the controller, unlike the other setters, which write fields
            // directly.
            carController.SetMass(carMass.value);
        }

        /// <summary>
        /// This matches Rewired's delegate signature. The event data is ignored and the
        /// parameterless overload does the work.
        /// </summary>
        private void DebugToggle(InputActionEventData inputActionEventData)
        {
            DebugToggle();
        }
    }
}
