/*
 * Exposes Unity's per-device unique identifier as a static string.
 */
using UnityEngine;

namespace DRIVE.PlayFab.Utils
{
    public class Device
    {
        public static string DeviceID => UnityEngine.Device.SystemInfo.deviceUniqueIdentifier;
    }
}
