/*
 * Asset holding a car's physics tuning: body, torque, steering, suspension, downforce, surface
 * grip and engine sounds. Init copies the torque, steering, suspension, downforce and grip fields
 * from another setup. The body mesh, mass, centre of mass, sounds and the fields under Debug Stuff
 * keep their current values.
 */
using UnityEngine;

namespace DRIVE.CarSetups.Definitions.Physics
{
	[CreateAssetMenu(fileName = "Car Physics Setup", menuName = "#DRIVE/CarSetup/Physics/Car", order = 1)]
	public class CarPhysicsSetup : ScriptableObject
	{
		public Mesh bodyCollider;
		
		[Header("Body")]
		public float mass = 1600;
		/// <summary>
		/// Local-space offset; the default raises it 0.4 and shifts it 0.5 along z.
		/// </summary>
		public Vector3 centerOfMass = new(0, 0.4f, 0.5f);
		
		[Header("Acceleration")]
		public float torque = 500;
		public AnimationCurve torqueCurve;
		public float brakeTorque = 15000;
		
		[Header("Steering")]
		public float turnAngle = 30;
		public AnimationCurve turnCurve;
		
		[Header("Suspension")]
		public float springForce = 15000;
		public float springForceCoefficient = 300;
		
		
		[Header("Downforce")]
		public float downForce = 15000;
		[Tooltip("The speed at which the downforce is max [m/s]")]
		public float maxDownforceSpeed = 25;

		[Header("Surface grip")]
		public float dirtSlipCoefficient = 0.4f;
		public float dirtForceCoefficient = 2.5f;
		public float asphaltSlipCoefficient = 0.5f;
		public float asphaltForceCoefficient = 3.2f;
		
		[Header("Engine sounds")]
		public SoldaTec.RealisticEngineSound exteriorSounds;
		public SoldaTec.RealisticEngineSound interiorSounds;
		
		[Header("Debug Stuff")]
		public float bumpForce = 2000f;
		public float reboundForce = 3000f;
		public float springLength = 0.275f;

		public float frontDifferential = 1f;

		public void Init(CarPhysicsSetup setup)
		{
			torque = setup.torque;
			// AnimationCurve is a reference type, so both assets then share the same curve
			// objects.
			torqueCurve = setup.torqueCurve;
			turnAngle = setup.turnAngle;
			turnCurve = setup.turnCurve;
			springForce = setup.springForce;
			springForceCoefficient = setup.springForceCoefficient;
			downForce = setup.downForce;
			maxDownforceSpeed = setup.maxDownforceSpeed;
			dirtSlipCoefficient = setup.dirtSlipCoefficient;
			dirtForceCoefficient = setup.dirtForceCoefficient;
			asphaltSlipCoefficient = setup.asphaltSlipCoefficient;
			asphaltForceCoefficient = setup.asphaltForceCoefficient;
		}
	}
}
