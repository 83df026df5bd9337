namespace DRIVE.UI.Core {
    /// <summary>
    /// Non-generic view of a screen, for the event loops and the UIManager.
    /// </summary>
    public interface IScreenSingleton {
        bool Visible { get; }

        void TempHide();

        void Hide(bool playTransition = true);
    }
}
