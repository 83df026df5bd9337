using UnityEngine;

/// <summary>
/// Data only.
/// </summary>
public class SplineDebugger : MonoBehaviour
{
    public float distance;
    public Transform debugObject;
}
