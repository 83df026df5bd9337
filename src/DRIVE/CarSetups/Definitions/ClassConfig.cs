/*
 * Holds the per-class configuration of one car, stored as the values of
 * CarSetupDefinition.classConfigs: physics, part lists by type, price, an in-game content flag and
 * two initial status sets.
 */
using System;
using System.Collections.Generic;
using DRIVE.CarSetups.Core;
using DRIVE.PlayFab.Services.Inventory;
using DRIVE.Utils;

namespace DRIVE.CarSetups.Definitions
{
    /// <summary>
    ///     Data object aggregating the physics, parts, price and initial status configuration for a specific class of a specific car.
    /// </summary>
    [Serializable]
    public class ClassConfig
    {
        public CarSetupDefinition.PhysicsConfig physics;
        public Dictionary<CarPartType, List<CarPartDefinition>> parts;
        public int price;
        /// <summary>
        /// Read by CarSetupDefinition.Prepare; only classes with this flag set get a preset
        /// registered.
        /// </summary>
        public bool availableInGameContent;

        public CarStatusData initialStatus;
        /// <summary>
        /// A separate starting status kept beside initialStatus; InitialStatus exposes only the
        /// non-demo one.
        /// </summary>
        public CarStatusData initialStatusDemo;

        public CarStatusData InitialStatus => initialStatus;

        public ClassConfig()
        {
            // Pre-creates an empty list for seven part types, so lookups for those keys always
            // find a list; any other CarPartType value has no entry.
            parts = new()
            {
                {CarPartType.Bonnet,     new List<CarPartDefinition>() }, 
                {CarPartType.Fenders,    new List<CarPartDefinition>() },
                {CarPartType.BumperFront, new List<CarPartDefinition>()},
                {CarPartType.BumperRear,  new List<CarPartDefinition>()},
                {CarPartType.Exhaust,     new List<CarPartDefinition>() },
                {CarPartType.Spoiler,     new List<CarPartDefinition>() },
                {CarPartType.Wheels,      new List<CarPartDefinition>() }, 
            };
        }

        public void FindAllCarParts(CarSetupDefinition definition, ClassType classType)
        {
        }

        public void FindAllPhysicSetups(CarSetupDefinition definition, ClassType classType)
        {
        }

        private string ReleaseGroupName()
        {
            return "RELEASE - in use";
        }

        private string DemoGroupName()
        {
            return "DEMO_BUILD";
        }
    }
}
