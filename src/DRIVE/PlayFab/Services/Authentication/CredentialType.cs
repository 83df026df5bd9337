namespace DRIVE.PlayFab.Services.Authentication
{
    /// <summary>
    /// Which kind of credential a stored BaseCredential is.
    /// </summary>
    public enum CredentialType
    {
        DeviceID,
        CustomID,
        Password,
        Google,
        Facebook,
        Steam,
        Apple,
        OpenID,
        Playstation
    }
}
