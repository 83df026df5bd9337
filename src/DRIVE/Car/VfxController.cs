/*
 * Moves the assigned bang effect to a hit point and activates it; nothing happens when none is
 * assigned.
 */
using UnityEngine;

namespace DRIVE.Car
{
	public class VfxController : MonoBehaviour
	{
		[SerializeField] private GameObject bangVfx;

		public void ShowVfx(Vector3 position)
		{
			if (bangVfx)
			{
				bangVfx.transform.position = position;
				bangVfx.SetActive(true);
			}
		}
		
		
	}
}
