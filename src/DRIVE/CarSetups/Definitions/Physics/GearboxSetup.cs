/*
 * Asset describing a gearbox: its engine RPM range, forward, final and reverse ratios, and its
 * automatic shift points and shift duration. Init copies every one of these fields from another
 * setup.
 */
using UnityEngine;

namespace DRIVE.CarSetups.Definitions.Physics
{
	[CreateAssetMenu(fileName = "Gearbox Setup", menuName = "#DRIVE/CarSetup/Physics/Gearbox", order = 2)]
	public class GearboxSetup : ScriptableObject
	{
        [Header("RPM Range")]
        public int minEngineRPM = 750;
        public int maxEngineRPM = 7000;

        [Header("Gear Ratios")] 
        public float[] driveRatios;
        public float finalDriveRatio;
        public float reverseDriveRatio;

        [Header("AT Setup")]
        public int gearUpRPM = 6000;
        public int gearDownRPM = 4000;
        public float shiftingTime = .5f;

        public void Init(GearboxSetup setup)
        {
	        // Only the array reference is assigned, so both assets share one driveRatios array and
	        // changes through either show in both.
	        driveRatios = setup.driveRatios;
	        finalDriveRatio = setup.finalDriveRatio;
	        reverseDriveRatio = setup.reverseDriveRatio;
	        minEngineRPM = setup.minEngineRPM;
	        maxEngineRPM = setup.maxEngineRPM;
	        gearUpRPM = setup.gearUpRPM;
	        gearDownRPM = setup.gearDownRPM;
	        shiftingTime = setup.shiftingTime;
        }
    }
}
