/*
 * Serializable configuration types: for each controller type, the action names and axis ranges
 * that ControlRemapping turns into remapping rows.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Serialization;

namespace DRIVE.UI.Windows.Options.Remapping
{
    [System.Serializable]
    public class ControllerConfig
    {
        public ControllerType controllerType;
        public System.Collections.Generic.List<MapDefinition> mapDefinitions = new();
    }

    [System.Serializable]
    public class MapDefinition
    {
        public string action;

        public AxisRange actionRange;
    }
}
