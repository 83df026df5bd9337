/*
 * Drives a steering wheel model and two gauge hands from the values passed to UpdateWheel. Each
 * gauge either rotates its hand around z or stretches its x scale, as chosen by rpmScaled and
 * speedScaled. In play mode the gauges ease toward their targets and rotations are rebuilt from
 * angles stored in Awake. Outside play mode everything snaps to the target by editing the
 * transform's current euler angles.
 */
using UnityEngine;

namespace DRIVE.Car
{
    public class SteeringWheel : MonoBehaviour
    {
        /// <summary>
        /// Wheel input in degrees; the model turns six times as far, so the ±60 range maps to ±360
        /// degrees of wheel rotation.
        /// </summary>
        [SerializeField] [Range(-60, 60)] private float targetWheelAngle;
        /// <summary>
        /// Hand angle in degrees at targetRPM 1. For example, 0.5 with the default 270 gives -135.
        /// </summary>
        [SerializeField] private float rpmLimit = 270;
        [SerializeField] private Transform rpmHand;
        [SerializeField] private bool rpmScaled;
        /// <summary>
        /// Expected as a 0..1 fraction of the gauge sweep; UpdateWheel assigns it without clamping.
        /// </summary>
        [SerializeField] [Range(0, 1)] private float targetRPM;
        [SerializeField] private float speedLimit = 270;
        [SerializeField] private Transform speedHand;
        [SerializeField] private bool speedScaled;
        [SerializeField] [Range(0, 1)] private float targetSpeed;

        /// <summary>
        /// Base euler angles captured in Awake. Play-mode updates change only z, so x and y keep
        /// their starting pose.
        /// </summary>
        private Vector3 wheelRotation, rpmValue, speedValue;


        private void Awake()
        {
            wheelRotation = transform.localRotation.eulerAngles;
            if (rpmHand)
                rpmValue = rpmScaled ? rpmHand.localScale : rpmHand.localRotation.eulerAngles;
            if (speedHand)
                speedValue = speedScaled ? speedHand.localScale : speedHand.localRotation.eulerAngles;
        }

        public void UpdateWheel(float angle, float speed, float rpm)
        {
            targetWheelAngle = angle;
            targetSpeed = speed;
            targetRPM = rpm;

            UpdateWheelHandler();
            UpdateRPMHandler();
            UpdateSpeedHandler();
        }
        
        private void UpdateWheelHandler() {
            if (Application.isPlaying)
            {
                wheelRotation.z = -targetWheelAngle * 6;
                transform.localRotation = Quaternion.Euler(wheelRotation);
            }
            else
            {
                // The edit-mode path starts from the transform's current angles rather than from
                // the stored wheelRotation.
                var wheelEuler = transform.localEulerAngles;
                wheelEuler.z = -targetWheelAngle * 6;
                transform.localEulerAngles = wheelEuler;
            }
        }

        private void UpdateRPMHandler()
        {
            if (rpmHand)
            {
                if (rpmScaled)
                {
                    // Scaled mode writes the 0..1 target straight into x scale, so a scale of 1
                    // means a full gauge.
                    var scale = rpmHand.localScale;
                    scale.x = Application.isPlaying
                        ? Mathf.Lerp(scale.x, targetRPM, Time.deltaTime * 5)
                        : targetRPM;
                    rpmHand.localScale = scale;
                }
                else
                {
                    if (Application.isPlaying)
                    {
                        // Each call closes 5*deltaTime of the remaining gap, about 8% per frame at
                        // 60 fps, so the easing speed assumes one call per frame.
                        rpmValue.z = Mathf.Lerp(rpmValue.z, -rpmLimit * targetRPM, Time.deltaTime * 5);
                        rpmHand.localRotation = Quaternion.Euler(rpmValue);
                    }
                    else
                    {
                        var euler = rpmHand.localEulerAngles;
                        euler.z = -rpmLimit * targetRPM;
                        rpmHand.localEulerAngles = euler;
                    }
                }
            }
        }

        private void UpdateSpeedHandler()
        {
            if (speedHand)
            {
                if (speedScaled)
                {
                    var scale = speedHand.localScale;
                    scale.x = Application.isPlaying
                        ? Mathf.Lerp(scale.x, targetSpeed, Time.deltaTime * 5)
                        : targetSpeed;
                    speedHand.localScale = scale;
                }
                else
                {
                    if (Application.isPlaying)
                    {
                        speedValue.z = Mathf.Lerp(speedValue.z, -speedLimit * targetSpeed, Time.deltaTime * 5);
                        speedHand.localRotation = Quaternion.Euler(speedValue);
                    }
                    else
                    {
                        var euler = speedHand.localEulerAngles;
                        euler.z = -speedLimit * targetSpeed;
                        speedHand.localEulerAngles = euler;
                    }
                }
            }
        }
    }
}
