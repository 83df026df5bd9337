namespace DRIVE.Metagame.Events
{
	/// <summary>
	/// Marker for everything that travels through the Controller's event loops. Loops find their
	/// handler by the event's runtime type.
	/// </summary>
	public interface IEvent { }
}
