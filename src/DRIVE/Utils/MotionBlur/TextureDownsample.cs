namespace DRIVE.Utils.MotionBlur {
	/// <summary>
	/// How far the motion blur's textures are scaled down from the screen size.
	/// </summary>
	public enum TextureDownsample {
		None,
		Half,
		Quarter
	}
}
