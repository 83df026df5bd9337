/*
 * Holds one axle's left and right WheelController and applies per-axle physics and effects to
 * both. Clear must run before HandleGroundForces or HandleSlip, because those read each wheel's
 * ground time from a dictionary that Clear fills. In a physics step, CalculateTorque sets motor
 * and brake torque from the axle setup and a split based on wheel speeds. HandleHandbrake can then
 * overwrite those torques and scale side friction. HandleVFX and the sound methods drive dust,
 * tyre tracks, wheel shadows and surface sounds from each wheel's surface, slip and speed.
 */
using System;
using System.Collections.Generic;
using DRIVE.CarSetups.Definitions.Physics;
using DRIVE.Utils;
using NWH.NPhysics;
using NWH.WheelController3D;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace DRIVE.Rally.Car
{
    [Serializable]
    public class WheelAxle
    {
        /// <summary>
        /// Holds a per-wheel value that is passed into each wheel's HandleGroundForces, replaced by
        /// what it returns, and read by HandleSlip. Both index it directly, so a
        /// KeyNotFoundException follows if Clear has not run.
        /// </summary>
        private readonly Dictionary<WheelController, float> wheelsGroundTime = new();

        public WheelController LeftWheel => wheelLeft;
        public WheelController RightWheel => wheelRight;
    
        [SerializeField] private WheelController wheelLeft;
        [SerializeField] private WheelController wheelRight;
        [SerializeField] private WheelAxleSetup wheelAxleSetup;
        [SerializeField] private ParticleSystem leftDustVfx;
        [SerializeField] private ParticleSystem rightDustVfx;
        [SerializeField] private TrailRenderer leftTireTrack;
        [SerializeField] private TrailRenderer rightTireTrack;
        [SerializeField] private DecalProjector leftShadow;
        [SerializeField] private DecalProjector rightShadow;
        
        [Header("Sounds")]
        [SerializeField] private AudioSource leftDirtSound;
        [SerializeField] private AudioSource rightDirtSound;
        [SerializeField] private AudioSource leftAsphaltSound;
        [SerializeField] private AudioSource rightAsphaltSound;
        
        /// <summary>
        /// Serialized and carried over between calls. It is 1 while the handbrake is off and eases
        /// toward 0.85 while the handbrake is held.
        /// </summary>
        [SerializeField] private float momentHandbrake;
        

        public WheelAxleSetup AxleSetup { get => wheelAxleSetup; set => wheelAxleSetup = value; }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so wheelLeft and wheelRight must be different
        /// controllers.
        /// </summary>
        public void Clear()
        {
            wheelsGroundTime.Clear();
            wheelsGroundTime.Add(wheelLeft, 0);
            wheelsGroundTime.Add(wheelRight, 0);
            RandomizeSound();
        }

        public void Reset()
        {
            wheelLeft.Reset();
            wheelRight.Reset();
            
            // Dust emitters start at 0.98 of the wheel radius below the wheel centre, just inside
            // the tyre's lowest point. A radius of 0.35 gives 0.343.
            leftDustVfx.transform.localPosition = Vector3.down * wheelLeft.radius * 0.98f;
            rightDustVfx.transform.localPosition = Vector3.down * wheelRight.radius * 0.98f;
            
            leftTireTrack.Clear();
            rightTireTrack.Clear();

            if (leftShadow)
            {
                // The shadow is 1.5 times the tyre width across and a fixed 0.8 long; a width of
                // 0.25 gives 0.375.
                leftShadow.size = new Vector3(wheelLeft.width * 1.5f, 0.8f, 1f);
            }

            if (rightShadow)
            {
                rightShadow.size = new Vector3(wheelRight.width * 1.5f, 0.8f, 1f);
            }
        }
        
        /// <summary>
        /// Copies bump force, rebound force and spring length from the setup onto both wheels,
        /// overwriting their current values.
        /// </summary>
        public void Debug(ref CarPhysicsSetup setup)
        {
            wheelLeft.damperBumpForce = setup.bumpForce;
            wheelRight.damperBumpForce = setup.bumpForce;
            wheelLeft.damperReboundForce = setup.reboundForce;
            wheelRight.damperReboundForce = setup.reboundForce;
            wheelLeft.springLength = setup.springLength;
            wheelRight.springLength = setup.springLength;
        }

        public void CalculateTorque(float momentTorque, float momentBrake)
        {
            float differential = 0;

            // Equal angular speeds, including both zero, leave the split at 0. Each division runs
            // only when its divisor has the larger magnitude, so it is never zero.
            if (Mathf.Abs(wheelLeft.angularVelocity) < Mathf.Abs(wheelRight.angularVelocity))
            {
                // If the left wheel spins at 10 and the right at 20, the split is -(1 - 0.5) * 0.5
                // = -0.25 before scaling.
                differential = -(1f - Mathf.Abs(wheelLeft.angularVelocity / wheelRight.angularVelocity)) * 0.5f;
            }
            else if (Mathf.Abs(wheelLeft.angularVelocity) > Mathf.Abs(wheelRight.angularVelocity))
            {
                differential = (1f - Mathf.Abs(wheelRight.angularVelocity / wheelLeft.angularVelocity)) * 0.5f;
            }

            differential *= wheelAxleSetup.differentialValue;

            // The left wheel gets the negated split. With -0.25 at differentialValue 1, left's
            // factor is 1.25 and right's is 0.75, so more torque goes to the slower wheel.
            wheelLeft.motorTorque = GetMotorTorque(momentTorque, -differential);
            wheelRight.motorTorque = GetMotorTorque(momentTorque, differential);

            wheelLeft.brakeTorque = GetBrakeTorque(momentBrake);
            wheelRight.brakeTorque = GetBrakeTorque(momentBrake);
        }

        public void HandleGroundForces(ref NRigidbody nrb, ref Rigidbody rb, ref CarPhysicsSetup setup,
            float momentDownForce, float leftDownForce, float rightDownforce, float axlesDifferential)
        {
            // Each wheel gets its own side's extra downforce, along with the shared moment
            // downforce and axle split, and its returned ground time is stored back.
            wheelsGroundTime[wheelLeft] = wheelLeft.HandleGroundForces(ref nrb, ref rb, ref setup, wheelsGroundTime[wheelLeft], momentDownForce, leftDownForce, axlesDifferential);
            wheelsGroundTime[wheelRight] = wheelRight.HandleGroundForces(ref nrb, ref rb, ref setup, wheelsGroundTime[wheelRight], momentDownForce, rightDownforce, axlesDifferential);
        }

        public void HandleSlip(float carSpeed, float turnFactor, float brakes, ref CarPhysicsSetup setup)
        {
            wheelLeft.HandleSlip(carSpeed, turnFactor, brakes, wheelsGroundTime[wheelLeft], ref setup);
            wheelRight.HandleSlip(carSpeed, turnFactor, brakes, wheelsGroundTime[wheelRight], ref setup);
        }

        public void HandleABS()
        {
            wheelLeft.HandleABS();
            wheelRight.HandleABS();
        }

        public void HandleHandbrake(bool inputHandbrake, float momentBrake)
        {
            if (inputHandbrake)
            {
                // With fixedDeltaTime 0.02, the first held step moves 1 to 0.997, giving a brake
                // of about 52.9 and a side factor of about 0.998. Near 0.85 these become 192.5 and
                // 0.8875.
                momentHandbrake = Mathf.Lerp(momentHandbrake, 0.85f, Time.fixedDeltaTime * (1.0f / 1f));
                float sideways = Mathf.Lerp(0.25f, 1.0f, momentHandbrake);
                float forward = Mathf.Lerp(1000f, 50f, momentHandbrake);

                if (wheelAxleSetup.handbrakeAxle)
                {
                    // These multiply the wheels' current slip coefficients on every call while the
                    // handbrake is held, rather than setting a value.
                    wheelLeft.sideFriction.slipCoefficient *= momentHandbrake;
                    wheelRight.sideFriction.slipCoefficient *= momentHandbrake;

                    // This overwrites the torques from CalculateTorque, so it must run after
                    // CalculateTorque to take effect.
                    wheelLeft.motorTorque = 0;
                    wheelLeft.brakeTorque = forward;

                    wheelRight.motorTorque = 0;
                    wheelRight.brakeTorque = forward;
                }
                else
                {
                    wheelLeft.sideFriction.slipCoefficient *= sideways;
                    wheelRight.sideFriction.slipCoefficient *= sideways;
                }
            }
            else
            {
                momentHandbrake = 1;
            }
        }

        public void HandleSteering(float wheelsAngle)
        {
            // Axles not marked for steering keep whatever steer angle they already have.
            if (wheelAxleSetup.steeringAxle)
            {
                wheelLeft.steerAngle = wheelsAngle;
                wheelRight.steerAngle = wheelsAngle;
            }
        }

        public void HandleVFX(float carSpeed, Color colorDirt)
        {
            // The dust parents follow each wheel visual's local position, so the emitters move
            // with the wheel.
            leftDustVfx.transform.parent.localPosition = wheelLeft.Visual.transform.localPosition;
            rightDustVfx.transform.parent.localPosition = wheelRight.Visual.transform.localPosition;
            
            RaycastHit hit;

            // The ray is cast up to 5 units along the wheel's down direction, starting from the
            // visual's position.
            var isHit = Physics.Raycast(wheelLeft.Visual.transform.position, -wheelLeft.transform.up, out hit, 5);
            var localPosition = Vector3.zero;
            
            var emissionModule = leftDustVfx.emission;
            var mainModule = leftDustVfx.main;

            var isAsphalt = wheelLeft.IsGroundedOnAsphalt();
            var rateBySlip = wheelLeft.GetRateOverDistanceSlip(carSpeed);
            var rateBySpeed = wheelLeft.GetRateOverDistanceSpeed(carSpeed);
            
            // Asphalt gives grey dust driven by slip, while other surfaces use the given dirt
            // colour driven by speed. The tyre track emits only while that rate is above zero.
            mainModule.startColor = isAsphalt ? new Color(0.55f, 0.55f, 0.55f) : colorDirt;
            emissionModule.rateOverDistanceMultiplier = isAsphalt ? rateBySlip : rateBySpeed;
            
            
            leftTireTrack.emitting = isAsphalt ? rateBySlip > 0 : rateBySpeed > 0;

            if (isHit)
            {
               
                // The emitter is placed on the rim toward the hit point, with x zeroed and y and z
                // pulled 0.05 inward. A straight-down hit with radius 0.35 gives y = -0.30 and z =
                // -0.05, because Mathf.Sign(0) is 1.
                localPosition = (hit.point - wheelLeft.Visual.transform.position).normalized * wheelLeft.radius;
                
                localPosition.x = 0;
                localPosition.y = (Mathf.Abs(localPosition.y) - 0.05f) * Mathf.Sign(localPosition.y);
                localPosition.z = (Mathf.Abs(localPosition.z) - 0.05f) * Mathf.Sign(localPosition.z);

                leftDustVfx.transform.localPosition = localPosition;
            }
            
            // Dirt volume is heard only off asphalt with a hit, capped at 0.3; a speed rate of 4
            // gives clamp01(0.6) * 0.3 = 0.18. Asphalt volume is the slip rate times 0.6.
            leftDirtSound.volume = Mathf.Clamp01((isHit ? rateBySpeed : 0) * (isAsphalt ? 0 : 1) * 0.15f ) * 0.3f;
            leftAsphaltSound.volume = (isHit ? rateBySlip : 0) * (isAsphalt ? 0.6f : 0);
            
            // Mathf.Lerp clamps its factor, so drawDistance is 100 at contact and 0 once the
            // emitter is 0.25 from the hit point. At 0.1 the factor is 0.4, giving 60.
            var distDynamic = Vector3.Distance(leftDustVfx.transform.position, hit.point) * 4;

            if (leftShadow)
            {
                leftShadow.drawDistance = Mathf.Lerp(100f, 0f, distDynamic);
            }


            // The right side repeats the left's formulas, except that its raycast comes after the
            // emission and track settings.
            emissionModule = rightDustVfx.emission;
            mainModule = rightDustVfx.main;

            isAsphalt = wheelRight.IsGroundedOnAsphalt();
            rateBySlip = wheelRight.GetRateOverDistanceSlip(carSpeed);
            rateBySpeed = wheelRight.GetRateOverDistanceSpeed(carSpeed);
            mainModule.startColor = isAsphalt ? new Color(0.55f, 0.55f, 0.55f) : colorDirt;
            emissionModule.rateOverDistanceMultiplier = isAsphalt ? rateBySlip : rateBySpeed;
            rightTireTrack.emitting = isAsphalt ? rateBySlip > 0 : rateBySpeed > 0;

            isHit = Physics.Raycast(wheelRight.Visual.transform.position, -wheelRight.transform.up, out hit, 5);

            if (isHit)
            {
               
                localPosition = (hit.point - wheelRight.Visual.transform.position).normalized * wheelRight.radius;
                
                localPosition.x = 0;
                localPosition.y = (Mathf.Abs(localPosition.y) - 0.05f) * Mathf.Sign(localPosition.y);
                localPosition.z = (Mathf.Abs(localPosition.z) - 0.05f) * Mathf.Sign(localPosition.z);

                rightDustVfx.transform.localPosition = localPosition;
            }
            
            rightDirtSound.volume = Mathf.Clamp01((isHit ? rateBySpeed : 0) * (isAsphalt ? 0 : 1) * 0.15f)  * 0.3f;
            rightAsphaltSound.volume = (isHit ? rateBySlip : 0) * (isAsphalt ? 0.6f : 0);

            
            distDynamic = Vector3.Distance(rightDustVfx.transform.position, hit.point) * 4;
            
            if (rightShadow)
            {
                rightShadow.drawDistance = Mathf.Lerp(100f, 0f, distDynamic);
            }

        }


        /// <summary>
        /// Silences the sources by volume alone; playback keeps running, unlike HandleWheelSounds.
        /// </summary>
        public void DisableSounds()
        {
            leftDirtSound.volume = 0;
            leftAsphaltSound.volume = 0;

            rightDirtSound.volume = 0;
            rightAsphaltSound.volume = 0;
        }

        public void HandleWheelSounds(bool mute)
        {
            if (mute)
            {
                leftDirtSound.Stop();
                leftAsphaltSound.Stop();
                rightDirtSound.Stop();
                rightAsphaltSound.Stop();
            }
            else
            {
                leftDirtSound.Play();
                leftAsphaltSound.Play();
                rightDirtSound.Play();
                rightAsphaltSound.Play();
            }

        }

        /// <summary>
        /// Starts each source at a random time within a clip length, drawn independently for each
        /// of the four.
        /// </summary>
        private void RandomizeSound()
        {
            leftDirtSound.time = UnityEngine.Random.Range(0, leftDirtSound.clip.length);
            leftAsphaltSound.time = UnityEngine.Random.Range(0, leftDirtSound.clip.length);
            rightDirtSound.time = UnityEngine.Random.Range(0, leftDirtSound.clip.length);
            rightAsphaltSound.time = UnityEngine.Random.Range(0, leftDirtSound.clip.length);
        }

        private float GetMotorTorque(float momentTorque, float differential)
        {
            // Circumference uses the left wheel's radius for both wheels.
            float circumference = wheelLeft.radius * 2 * Mathf.PI;

            // early exit
            if (!wheelAxleSetup.torqueAxle)
            {
                // A non-driven axle returns 10 for each wheel, whatever momentTorque is.
                return 10;
            }

            // Use automatic torque distribution based upon available circumference to traveled for the given wheel such that we don't move in a circle.
            return momentTorque * 0.5f * wheelAxleSetup.torqueCoefficient * (1 + differential) / circumference;
        }
    
        public Vector2 GetVibration(float carSpeed)
        {
            // x holds the left wheel's vibration and y the right's.
            return new Vector2(wheelLeft.GetVibration(carSpeed), wheelRight.GetVibration(carSpeed));
        }

        public bool IsLeftWheelGrounded()
        {
            return wheelLeft.isGrounded;
        }

        public bool IsRightWheelGrounded()
        {
            return wheelRight.isGrounded;
        }

        /// <summary>
        /// Uses the left wheel's radius for the whole axle, as GetMotorTorque does.
        /// </summary>
        public float GetWheelAxleCircumference()
        {
            return wheelLeft.radius * 2 * Mathf.PI;
        }

        public float GetLeftWheelRPM()
        {
            return wheelLeft.GetRPM();
        }

        public float GetRightWheelRPM()
        {
            return wheelRight.GetRPM();
        }

        private float GetBrakeTorque(float momentBrake)
        {
            // A steering axle gets the full brake moment and any other axle half: 1000 gives 1000
            // or 500.
            return momentBrake * (wheelAxleSetup.steeringAxle ? 1f : 0.5f);
        }

        public float GetSquatValue()
        {
            // Sum of both wheels' visual squat magnitudes.
            return wheelLeft.visualSquatMagnitude + wheelRight.visualSquatMagnitude;
        }
    }
}
