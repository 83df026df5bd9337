namespace DRIVE.Metagame.Events
{
	/// <summary>
	/// Placeholder argument type for ordered events whose listeners take no arguments.
	/// </summary>
	public struct Void { }
}
