/*
 * Extension methods that tune a WheelController from a CarPhysicsSetup and report values derived
 * from wheel state; they use Time.fixedDeltaTime, so they belong in the physics step.
 * HandleGroundForces applies extra downward force, sets the suspension, and returns a
 * ground-contact time that climbs from 0 to 1 while grounded. The caller feeds that value back
 * into both HandleGroundForces and HandleSlip, which scales friction by it. The surface is chosen
 * through IsGroundedOnAsphalt: a collider tagged "asphalt" uses the asphalt coefficients, and
 * anything else uses dirt.
 */
using NWH.NPhysics;
using NWH.WheelController3D;
using UnityEngine;

namespace DRIVE.Rally.Car
{
    using DRIVE.CarSetups.Definitions.Physics;

    public static class WheelControllerExtension
    {
        #region [METHODS]

        public static void HandleSlip(this WheelController wheel, float carSpeed, float turnFactor, float brakes, float groundTime, ref CarPhysicsSetup setup)
        {
            bool isGroundedOnAsphalt = wheel.IsGroundedOnAsphalt();
            float slipCoefficient = isGroundedOnAsphalt ? setup.asphaltSlipCoefficient : setup.dirtSlipCoefficient;
            // Slip grip is scaled by contact time, so after landing it builds up over about a
            // third of a second.
            slipCoefficient *= groundTime;

            // Clamped away from zero so the division does not fail when the wheel is still.
            float wSpeed = Mathf.Clamp(Mathf.Abs(wheel.speed), 0.0001f, Mathf.Infinity);
            // Ratio of rim speed to ground speed: a ratio of 1.1 or less gives 0 or below, and 1.6
            // gives 1.
            float rpmFactor = ((Mathf.Abs(wheel.angularVelocity) * wheel.radius / wSpeed) - 1.1f) * 2f;

            // Wheelspin cuts side slip down to 5% at a ratio of 1.6; while braking the factor
            // stays 1.
            float lockFactor = brakes > 0 ? 1f : Mathf.Lerp(1f, 0.05f, rpmFactor);

            float forceCoefficient = isGroundedOnAsphalt ? setup.asphaltForceCoefficient : setup.dirtForceCoefficient;
            // Runs from 0.5 at rest to 1.05 at maxDownforceSpeed and above.
            float downforceFactor = Mathf.Lerp(0.5f, 1.05f, carSpeed / setup.maxDownforceSpeed);

            wheel.sideFriction.slipCoefficient = Mathf.Lerp(wheel.sideFriction.slipCoefficient, slipCoefficient * lockFactor, Time.fixedDeltaTime * 3);
            forceCoefficient *= downforceFactor * turnFactor;
            // Side force gets an extra factor of 1.3 that forward force does not.
            forceCoefficient *= groundTime * 1.3f;
            // At speed 5 and above, full brake halves the force; at rest, braking has no effect
            // here.
            forceCoefficient *= Mathf.Lerp(1f, 1f - brakes * 0.5f, carSpeed / 5);
            wheel.sideFriction.forceCoefficient = Mathf.Lerp(wheel.sideFriction.forceCoefficient, forceCoefficient, Time.fixedDeltaTime * 3);

            wheel.forwardFriction.slipCoefficient = Mathf.Lerp(wheel.forwardFriction.slipCoefficient, slipCoefficient, Time.fixedDeltaTime * 5);
            // Recomputed from scratch because the variable already holds the side-specific value.
            forceCoefficient = isGroundedOnAsphalt ? setup.asphaltForceCoefficient : setup.dirtForceCoefficient;
            forceCoefficient *= downforceFactor * turnFactor;
            forceCoefficient *= groundTime;
            forceCoefficient *= Mathf.Lerp(1f, 1f - brakes * 0.5f, carSpeed / 5);

            wheel.forwardFriction.forceCoefficient = Mathf.Lerp(wheel.forwardFriction.forceCoefficient, forceCoefficient, Time.fixedDeltaTime * 3);

            float driftFactor = Mathf.Clamp01(Mathf.Abs(wheel.sideFriction.speed) * 0.05f);
            // Applies only above speed 20 and rises to 0.25 at 55. For example, side speed 10 and
            // car speed 37.5 give 0.5 × 0.125 = 0.0625, so grip becomes 1.0625 and drift 0.9375.
            driftFactor *= Mathf.Lerp(0, 0.25f, (carSpeed - 20) / 35f);
            wheel.gripMultiplier = 1 + driftFactor;
            wheel.driftMultiplier = 1 - driftFactor;
        }

        /// <summary>
        /// groundTime is passed by value, so the caller must store the returned value for it to
        /// carry over between steps.
        /// </summary>
        public static float HandleGroundForces(this WheelController wheel, ref NRigidbody nrb, ref Rigidbody rb, ref CarPhysicsSetup setup, float groundTime, float momentDownForce, float downforce, float axlesDifferential)
        {
            if (wheel.isGrounded)
            {
                rb.AddForceAtPosition(Vector3.down * (momentDownForce * Time.fixedDeltaTime), wheel.Visual.transform.position);
                wheel.springMaximumForce = setup.springForce;
                // Climbs by 3 per second, so from 0 it reaches 1 after about 0.33 s.
                groundTime += Time.fixedDeltaTime * 3;
                groundTime = Mathf.Clamp(groundTime, 0f, 1f);
                // Grounded wheels ease toward 2.5% of the setup bump force, while airborne ones
                // ease toward the full value.
                wheel.damperBumpForce = Mathf.Lerp(wheel.damperBumpForce, setup.bumpForce * 0.025f, Time.fixedDeltaTime * 3);
            }
            else
            {
                RaycastHit hit;
                // Casts up to 2 units down, and no hit counts as distance 1. Lerp(1, 10, distance)
                // then multiplies the downforce: 0.5 units gives 5.5 times and 1 or more gives 10
                // times.
                float distance = Physics.Raycast(wheel.Visual.transform.position, Vector3.down, out hit, 2) ? hit.distance : 1;
                rb.AddForceAtPosition(Vector3.down * (Mathf.Lerp(1, 10, distance) * momentDownForce * Time.fixedDeltaTime), wheel.Visual.transform.position);
                wheel.springMaximumForce = setup.springForce;
                groundTime = 0;
                wheel.damperBumpForce = Mathf.Lerp(wheel.damperBumpForce, setup.bumpForce, Time.fixedDeltaTime * 3);
            }

            wheel.damperReboundForce = setup.reboundForce;
            wheel.springLength = setup.springLength;

            return groundTime;
        }

        public static void HandleABS(this WheelController wheel)
        {
            if (wheel.forwardFriction.slip > 0.1f && wheel.speed > 5)
            {
                // At speed 10 the factor is about 0.5, and at 15 or more the torque drops to 1%.
                // It scales whatever brake torque was set before the call.
                float distance = (wheel.speed - 5f) / 10f;
                wheel.brakeTorque *= Mathf.Lerp(1, 0.01f, distance);
            }
        }

        public static void Reset(this WheelController wheel)
        {
            wheel.motorTorque = 0;
            wheel.brakeTorque = 0;
            wheel.angularVelocity = 0;
            wheel.steerAngle = 0;
        }

        public static float GetRPM(this WheelController wheel)
        {
            float wAV = Mathf.Abs(wheel.angularVelocity);
            // Converts radians per second to revolutions per minute, so 2π rad/s is 60 RPM. Abs
            // drops the direction.
            return (wAV / (2.0f * Mathf.PI)) * 60.0f;
        }

        public static float GetVibration(this WheelController wheel, float carSpeed)
        {
            // On dirt at speed 70 this gives 0.4, and it is not clamped above that.
            return !wheel.isGrounded ? 0 :
                        (wheel.IsGroundedOnAsphalt() ? 0.1f : 0.8f) * carSpeed / 70 * 0.5f;
        }

        public static float GetRateOverDistanceSlip(this WheelController wheel, float carSpeed)
        {
            if (wheel.isGrounded)
            {
                // This is 1 when the wheel rolls straight and 0 when the contact point moves
                // sideways.
                float relativeSlipRatio = Vector3.Dot(wheel.transform.forward, wheel.pointVelocity.normalized);
                float wSpeed = Mathf.Clamp(Mathf.Abs(wheel.speed), 0.0001f, Mathf.Infinity);
                float relativeSlipFactor = Mathf.Abs(wheel.angularVelocity) * wheel.radius / wSpeed;
                relativeSlipFactor += Mathf.Clamp01(Mathf.Abs(wheel.sideFriction.speed - 10) * 0.005f);
                // Values above 1 measure spin past 1.1, and values below 1 measure lockup under
                // 0.5. Straight rolling with no side speed gives 1 + 0.05 = 1.05, hence -0.2,
                // which Lerp clamps to 0. The total 1 - 1.2 = -0.2 then clamps to 0.
                relativeSlipFactor = relativeSlipFactor > 1 ? (relativeSlipFactor - 1.1f) * 4 : (0.5f - relativeSlipFactor) * 4;
                return Mathf.Clamp((1 - Mathf.Abs(relativeSlipRatio * 1.2f) + Mathf.Lerp(0, 1, relativeSlipFactor)) * 
                                         (carSpeed < 0.01f ? 0 : Mathf.Lerp(1, 3, carSpeed / 30))
                                         , 0, 5);
            }

            return 0;
        }

        public static float GetRateOverDistanceSpeed(this WheelController wheel, float carSpeed)
        {
            if (wheel.isGrounded)
            {
                // Runs from 0 at rest to 5 at speed 30 and above.
                return Mathf.Lerp(0, 5, carSpeed / 30);
            }

            return 0;
        }

        public static bool IsGroundedOnAsphalt(this WheelController wheel)
        {
            return wheel.isGrounded && wheel.wheelHit.collider != null && wheel.wheelHit.collider.CompareTag("asphalt");
        }

        #endregion
    }
}
