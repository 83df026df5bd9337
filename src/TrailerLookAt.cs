/*
 * Aims the cam transform at the target in every LateUpdate, in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrailerLookAt : MonoBehaviour
{
    [SerializeField] private Transform cam;
    [SerializeField] private Transform objectToLookAt;

    private void LateUpdate()
    {
        // LateUpdate runs after Update, so the aim uses positions already moved this frame.
        cam.LookAt(objectToLookAt.position);
    }
}
