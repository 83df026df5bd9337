/*
 * Hides its GameObject when an oriented box placed around it touches any collider on the "ManMade"
 * layer that is not in its own hierarchy, which keeps decorations from overlapping existing
 * man-made objects.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace DRIVE.GeNaCustomDecorators
{
	public class GeNaCollisionCustomDecorator : MonoBehaviour, IGeNaCustomDecorator
	{
		[SerializeField] private Vector3 radius;
		[SerializeField] private Vector3 offset;
		
		public int GetPriority()
		{
			return 999;
		}

		public virtual async UniTask Perform()
		{
			var childColliders = gameObject.GetComponentsInChildren<Collider>();
			// radius is used as the box half extents, which is why the gizmo draws radius * 2; the
			// object's own child colliders are skipped so it never counts itself as an overlap.
			if (Physics.OverlapBox(transform.position + offset,
			                       radius, transform.rotation,
			                       (1 << LayerMask.NameToLayer("ManMade"))
			                      ).Any(col => !childColliders.Contains(col)
			                           )
			   )
			{
				gameObject.SetActive(false);
			}
		}

		private void OnDrawGizmos()
		{
			Gizmos.color  = Color.red;
			Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
			Gizmos.DrawWireCube(Vector3.zero + offset, radius * 2);
		}
	}
}
