// Stand-in for Unity's UnityEngine.Gizmos, the part that takes a Mesh: editor drawing, which the
// player does not show; draws nothing.
namespace UnityEngine
{
    public static partial class Gizmos
    {
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
        }
    }
}
