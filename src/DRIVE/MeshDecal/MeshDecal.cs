using UnityEngine;

namespace DRIVE.MeshDecal
{
    /// <summary>
    /// Marks a decal mesh on a car's body (livery stickers and numbers). The ghost car hides every
    /// object carrying one, so that only its ghost-material body shows.
    /// </summary>
    public class MeshDecal : MonoBehaviour
    {
    }
}
