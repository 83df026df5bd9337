/*
 * When the car's trigger touches a BreakableObject, the car's velocity is multiplied by what
 * BreakeIt returns; otherwise, if the collider has a PenaltyObject, GivePenalty is called on it.
 */
using UnityEngine;

namespace DRIVE.Car
{
	public class BreakableController : MonoBehaviour
	{
		private Rigidbody rb;
		
		private void Start()
		{
			rb = GetComponent<Rigidbody>();
		}

		private void OnTriggerEnter(Collider other)
		{
			var breakableObject = other.GetComponent<BreakableObject>();

			if (breakableObject)
			{
				var multiplier = breakableObject.BreakeIt(transform.position);
				rb.velocity *= multiplier;
			}
			else
			{
				var penaltyObject = other.GetComponent<PenaltyObject>();
				if (penaltyObject)
					penaltyObject.GivePenalty();
			}
		}
	}
}
