// Stand-in for Unity's UnityEngine.Device.SystemInfo: the device's own values, the same as
// UnityEngine.SystemInfo's here, where no device simulator runs.
namespace UnityEngine.Device
{
    public static partial class SystemInfo
    {
        public static string deviceUniqueIdentifier => UnityEngine.SystemInfo.deviceUniqueIdentifier;
    }
}
