/*
 * Optionally moves the object to the ground height below it and tilts it to match the ground
 * normal. Both helpers raycast straight down and hit only the "Ground" layer. On terrain, heights
 * come from Terrain.SampleHeight and normals from GeNaMath.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace DRIVE.GeNaCustomDecorators
{
	public class GeNaSnappingCustomDecorator : MonoBehaviour, IGeNaCustomDecorator
	{
		[SerializeField] private Vector3 initialEuler = new Vector3(0f, -90f, 0f);
		
		[SerializeField] protected bool snapToGround;
		[SerializeField] protected bool conformToSlope;

        public int GetPriority()
		{
			return 1;
		}

		public virtual async UniTask Perform()
		{
			if (snapToGround)
			{
				// The ray starts 2 units above the object so it still finds ground if the object
				// sits slightly below the surface; if the ray misses, the object is moved to y 0.
				var groundPosition = GetGroundPosition(transform.position, 2f);
				transform.position = new Vector3(transform.position.x, groundPosition, transform.position.z);
			}

			if (conformToSlope)
			{
				// Resets the local rotation to a fixed yaw first, so the world yaw read below
				// starts from a known value.
				transform.localEulerAngles = new Vector3(0f, -90f, 0f);
				// LookRotation aims forward along the ground normal, and the 90° turn about X then
				// makes that normal the up axis before the yaw is applied.
				var eulerAngles = (Quaternion.LookRotation(GetGroundNormal(transform.position), Vector3.right)
				                   * Quaternion.AngleAxis(90, Vector3.right)
				                   * Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up)
				                  ).eulerAngles;
				transform.eulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, eulerAngles.z);
			}
		}
		
		protected float GetGroundPosition(Vector3 worldPosition, float yOffsetCheck = 1000f)
		{
			Vector3 raycastOrigin = worldPosition;
			raycastOrigin.y += yOffsetCheck;
			Ray ray = new Ray(raycastOrigin, Vector3.down);
			if (Physics.Raycast(ray, out RaycastHit hit, 5000f, 1 << LayerMask.NameToLayer("Ground")))
			{
				Terrain terrain = hit.transform.GetComponent<Terrain>();
				if (terrain == null)
				{
					return hit.point.y;
				}

				// SampleHeight is relative to the terrain's origin, so the terrain's world y is
				// added.
				return terrain.SampleHeight(hit.point) + terrain.transform.position.y;
			}

			return 0;
		}
		
		protected Vector3 GetGroundNormal(Vector3 position)
		{
			// This ray starts at the position itself with no upward offset, which works because
			// snapping has already placed the object on the surface.
			Ray ray = new Ray(position, Vector3.down);
			if (Physics.Raycast(ray, out RaycastHit hit, 5000, 1 << LayerMask.NameToLayer("Ground")))
			{
				if (hit.transform.GetComponent<Terrain>() == null)
				{
					return hit.normal;
				}

				return GeNa.Core.GeNaMath.WorldToTerrainNormal(position);
			}
			else
			{
				return GeNa.Core.GeNaMath.WorldToTerrainNormal(position);
			}
		}
	}
}
