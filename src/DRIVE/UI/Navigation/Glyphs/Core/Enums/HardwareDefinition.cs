namespace DRIVE.UI.Navigation.Glyphs.Core.Enums
{
    /// <summary>
    /// The kind of device the player last used, which picks the glyph set shown for actions.
    /// Undefined means no device has been used yet.
    /// </summary>
    public enum HardwareDefinition
    {
        Undefined,
        Keyboard,
        Mouse,
        Gamepad,
    }
}
