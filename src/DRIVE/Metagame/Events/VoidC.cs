/*
 * Empty class used as a type argument, as in ScreenSingleton<LoadingWindow, VoidC>.
 */
namespace DRIVE.Metagame.Events
{
	public class VoidC { }
}
