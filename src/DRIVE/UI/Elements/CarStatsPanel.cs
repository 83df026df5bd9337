/*
 * Fills four stat rows from the preset's physics for its current class: drivetrain, power, mass
 * and transmission, in that order. The list therefore needs at least four elements.
 */
using System.Collections.Generic;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Presets;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.Localization;

namespace DRIVE.UI.Elements {
    public class CarStatsPanel : MonoBehaviour {
        public List<CarStatElement> carStatElements = new();
        
        private LocalizedString gearboxString;
        
        public void UpdatePanel(PresetConfig carPresetConfig, bool automaticGearbox = true) {
            
            var physics = carPresetConfig.carSetupDefinition.classConfigs[carPresetConfig.classType].physics;

            // Both axles driven gives 4WD and only the front gives FWD. Anything else, including
            // neither axle, gives RWD.
            var drivetrainString =
                physics.frontWheelAxleSetup.torqueAxle && physics.rearWheelAxleSetup.torqueAxle ? "4WD"
                : physics.frontWheelAxleSetup.torqueAxle ? "FWD" : "RWD";

            carStatElements[0].UpdateElement("car.stat.drivetrain", drivetrainString);

            var carTorque = physics.carPhysicsSetup.torque;
            float carRPM = physics.gearboxSetup.maxEngineRPM;

            // Power uses a class-scaled share of max RPM: D 0.55, A 0.75, S 0.9 and 0.6 for other
            // classes.
            switch (carPresetConfig.classType)
            {
                case ClassType.D:
                    carRPM *= 0.55f;
                    break;
                
                case ClassType.A:
                    carRPM *= 0.75f;
                    break;
                
                case ClassType.S:
                    carRPM *= 0.9f;
                    break;
                
                default:
                    carRPM *= 0.6f;
                    break;
            }
            
            // The result is torque times RPM over 5252, floored. Torque 300 with max RPM 7000 in
            // class A gives 5250 RPM and 299 HP.
            var carHPValue = Mathf.FloorToInt(carTorque * carRPM / 5252f);

            var transmissionStringKey = automaticGearbox ? "car.stat.transmission.auto" : "car.stat.transmission.manual";

            carStatElements[1].UpdateElement("car.stat.power", carHPValue, "{0} HP");
            carStatElements[2].UpdateElement("car.stat.mass", physics.carPhysicsSetup.mass, "{0} KG");
            // The value is the number of drive ratios, inserted into the localized auto or manual
            // text that serves as the format.
            carStatElements[3].UpdateElement("car.stat.transmission", physics.gearboxSetup.driveRatios.Length, gearboxString.GetString(transmissionStringKey));
        }
    }
}
