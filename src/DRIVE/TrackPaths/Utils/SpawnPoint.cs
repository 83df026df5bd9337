/*
 * Draws an editor gizmo at a spawn spot: a green sphere at the object's origin and the arrow mesh
 * two units above it, following its transform.
 */
using UnityEngine;

namespace DRIVE.TrackPaths.Utils
{
    public class SpawnPoint : MonoBehaviour
    {
        public Mesh arrow;
        private void OnDrawGizmos()
        {
            Gizmos.matrix = Matrix4x4.TRS(this.transform.position, this.transform.rotation, this.transform.lossyScale);
            Gizmos.color = new Color(0, 1f, 0f, 0.9f);
            Gizmos.DrawSphere(Vector3.zero, 0.3f);
            Gizmos.DrawMesh(arrow, Vector3.up * 2, Quaternion.identity, Vector3.one);
        }
    }

}
