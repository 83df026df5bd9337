namespace DRIVE.Utils.UI {
	/// <summary>
	/// Which ScreenTransition preset a screen plays when it shows or hides. None plays nothing,
	/// and is what an unset inspector field holds.
	/// </summary>
	public enum TransitionPresetType {
		None,
		Hard,
	}
}
