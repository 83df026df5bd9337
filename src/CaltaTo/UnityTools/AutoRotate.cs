using UnityEngine;
namespace CaltaTo.UnityTools
{
	/// <summary>
	/// Rotates by speed degrees per second on each axis, so at 60 fps the default 10 gives about
	/// 0.17 degrees per frame. Space defaults to World.
	/// </summary>
	public class AutoRotate : MonoBehaviour
	{
		//simple public var that can be edited in the inspector for rotating speed
		public Vector3 speed = new Vector3 (10, 10, 10);
		//New variable used to control rotation space
		public Space space;
		//base void update function everything that happens in here gets refreshed every frame maximum speed/refresh rate is dependent on hardware
		void Update ()
		{
			//This is what makes the object spin very simple code 
			//basicaly  (hey Unity tranform this object by this rotation * the time since last frame the script was updated) this makes the object spin at the same speed no matter the game speed/refresh rate SEE http://answers.unity3d.com/questions/178482/speed-ups-by-increasing-framerate-i-need-the-renca.html for more info on Delta time
			transform.Rotate (speed * Time.deltaTime,space); 
		}
	} 
}
