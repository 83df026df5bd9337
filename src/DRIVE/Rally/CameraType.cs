namespace DRIVE.Rally
{
    /// <summary>
    /// The race camera's views. Inside is the one saved as 1 in "settings:interiorCamera". Declared
    /// in DRIVE.Rally rather than DRIVE.Rally.Camera so that it is found before UnityEngine's
    /// CameraType in files that use both namespaces.
    /// </summary>
    public enum CameraType
    {
        Behind,
        Side,
        Inside
    }
}
