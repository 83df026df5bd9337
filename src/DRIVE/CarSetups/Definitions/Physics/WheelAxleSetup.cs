/*
 * Asset holding one axle's steering, driving and handbrake flags, plus its differential value and
 * torque scale. Init copies all five fields from another setup.
 */
using UnityEngine;

namespace DRIVE.CarSetups.Definitions.Physics
{
	[CreateAssetMenu(fileName = "Wheel Axle Setup", menuName = "#DRIVE/CarSetup/Physics/WheelAxle", order = 3)]
	public class WheelAxleSetup : ScriptableObject
	{
		public bool steeringAxle;

		public bool torqueAxle;

		public bool handbrakeAxle;
		
		[Range(0,1)]
		[Tooltip("Differential on this axle\n0 = locked\n1 = open\n0-1 = limited slip")]
		public float differentialValue;
		
		/// <summary>
		/// The Range attribute limits only the inspector; Init copies values without clamping.
		/// </summary>
		[Range(0.1f,2f)]
		[Tooltip("This value can increase or decrease total torque! Use it wisely!!!")]
		public float torqueCoefficient = 1;

		public void Init(WheelAxleSetup setup)
		{
			steeringAxle = setup.steeringAxle;
			torqueAxle = setup.torqueAxle;
			handbrakeAxle = setup.handbrakeAxle;
			differentialValue = setup.differentialValue;
			torqueCoefficient = setup.torqueCoefficient;
		}
	}
}
