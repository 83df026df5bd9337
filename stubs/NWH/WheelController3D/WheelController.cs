// Stand-in for NWH Wheel Controller 3D (NWH.WheelController3D): the wheel holds the values set on
// it (torques, steering, suspension and friction settings) and moves with the body it is on;
// nothing is simulated, so it never touches the ground.
using System;
using UnityEngine;

namespace NWH.WheelController3D
{
    public partial class WheelController : MonoBehaviour
    {
        private GameObject visual;
        private Vector3 visualPosition;

        public Wheel wheel = new Wheel();
        public WheelHit wheelHit = new WheelHit();
        public Friction forwardFriction = new Friction();
        public Friction sideFriction = new Friction();

        public float radius { get; set; } = 0.35f;
        public float width { get; set; } = 0.25f;
        public float springLength { get; set; } = 0.4f;
        public float springMaximumForce { get; set; } = 16000f;
        public AnimationCurve springCurve { get; set; } = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        public float damperBumpForce { get; set; } = 3000f;
        public float damperReboundForce { get; set; } = 3000f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        public float angularVelocity { get; set; }
        public float gripMultiplier { get; set; } = 1f;
        public float driftMultiplier { get; set; } = 1f;

        /// <summary>The wheel's speed along the ground, forward positive: the velocity of the body
        /// it is on (the rigidbody on its object or a parent), along the wheel's forward.</summary>
        public float speed => Vector3.Dot(pointVelocity, transform.forward);

        /// <summary>The velocity of the wheel's contact point: the body's velocity (its spin is
        /// not simulated here); zero without a body.</summary>
        public Vector3 pointVelocity
        {
            get
            {
                var body = GetComponentInParent<Rigidbody>();
                return body != null ? body.velocity : Vector3.zero;
            }
        }

        /// <summary>How far the visual sinks under load; nothing loads it here.</summary>
        public float visualSquatMagnitude => 0f;

        /// <summary>The wheel's mesh object; the wheel controller moves nothing here.</summary>
        public GameObject Visual
        {
            get => visual;
            set => visual = value;
        }

        /// <summary>Always false: there is no ground to touch.</summary>
        public bool isGrounded => false;

        /// <summary>
        /// Takes the wheel's mesh object; with addRimCollider, makes the rim collider object
        /// ("Rim MeshCollider", a MeshCollider) under it, as the wheel's rim.
        /// </summary>
        public void InitializeVisuals(GameObject visual, Bounds bounds, bool addRimCollider)
        {
            Visual = visual;
            if (addRimCollider && visual != null && !wheel.rimColliderGO)
            {
                var rim = new GameObject("Rim MeshCollider");
                rim.transform.SetParent(visual.transform, false);
                rim.AddComponent<MeshCollider>();
                wheel.rimColliderGO = rim;
            }
        }

        /// <summary>Takes the local position the wheel's mesh is shown at; there is no mesh
        /// object to move here.</summary>
        public void InitializeVisuals(Vector3 position, Bounds bounds)
        {
            visualPosition = position;
        }
    }

    /// <summary>The wheel's parts that the controller builds.</summary>
    [Serializable]
    public partial class Wheel
    {
        public GameObject rimColliderGO;
    }

    /// <summary>What the wheel touches; nothing here, as it never touches the ground.</summary>
    [Serializable]
    public partial class WheelHit
    {
        public Collider collider;
    }

    /// <summary>One friction direction (forward or side) of a wheel.</summary>
    [Serializable]
    public partial class Friction
    {
        public float slipCoefficient = 1f;
        public float forceCoefficient = 1f;
        public float speed;
        public float slip;
    }
}
