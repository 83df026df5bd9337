namespace DRIVE.Utils.MotionBlur {
	/// <summary>
	/// Quality of the motion texture the motion blur works from.
	/// </summary>
	public enum TextureQuality {
		Low,
		Medium,
		High
	}
}
