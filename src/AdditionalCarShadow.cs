/*
 * Fades a decal shadow according to how far this object is from whatever lies below it along its
 * parent's down axis, within 5 units.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class AdditionalCarShadow : MonoBehaviour
{
    [SerializeField] private DecalProjector shadow;


    // Update is called once per frame
    void Update()
    {
        float distance;
        RaycastHit hit;
        Physics.Raycast(transform.position, -transform.parent.up, out hit, 5.0f);
        distance = Vector3.Distance(transform.position, hit.point) * 1.0f; /// adjust to needs
        // Lerp clamps its factor, so drawDistance is 100 at distance 0, 75 at 0.25 and 0 from 1
        // unit upward.
        shadow.drawDistance = Mathf.Lerp(100, 0, distance);
    }
}
