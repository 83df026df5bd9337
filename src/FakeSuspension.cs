/*
 * Simulates a springy body tilt. The keys Q, A, W and S kick a stored angular velocity, and every
 * frame a restoring term proportional to the tilt pushes the object back toward world-upright. The
 * velocity is then applied with transform.Rotate in local space. Near upright, the velocity decays
 * to zero instead.
 */
using UnityEngine;

public class FakeSuspension : MonoBehaviour
{
    public float force = 100000f;
    public float slowdown = 10f;

    private Vector3 currentAngularVelocity;
    private Quaternion rotationDiff;
    private float angle;
    private Vector3 rotationAxis;
    private float velocityForceAngle;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            // Add a force to the object
            currentAngularVelocity += new Vector3(-4.0f, 0, 2.0f) * Random.Range(1, 5);
        }

        if (Input.GetKeyDown(KeyCode.A))
        {
            // Add a force to the object
            currentAngularVelocity += new Vector3(-4.0f, 0, -2.0f) * Random.Range(1, 5);
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            // Add a force to the object
            currentAngularVelocity += new Vector3(4.0f, 0, 2.0f) * Random.Range(1, 5);
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            // Add a force to the object
            currentAngularVelocity += new Vector3(4.0f, 0, -2.0f) * Random.Range(1, 5);
        }

        // This is the cosine of the tilt from vertical: 1 upright, 0 at 90 degrees, -1 upside
        // down, so (1 - angleDiff) ranges from 0 to 2.
        var angleDiff = Vector3.Dot(transform.up, Vector3.up);
        // The rotation that would bring the current orientation back to identity; its angle in
        // degrees and its axis drive the correction.
        rotationDiff = (Quaternion.identity * Quaternion.Inverse(transform.rotation)).normalized;

        rotationDiff.ToAngleAxis(out angle, out rotationAxis);
        velocityForceAngle = Vector3.Angle(currentAngularVelocity, rotationAxis);
        if (Mathf.Abs(angle) > 1f)
        {
            // The correction grows with tilt: with force 100000, a 60 degree tilt (1 - 0.5 = 0.5)
            // and deltaTime 0.016, about 800 is added along the axis this frame.
            currentAngularVelocity += force * Mathf.Sign(angle) * (1f - angleDiff) * rotationAxis * Time.deltaTime;

            // Past 5 degrees, if the current velocity points more than 90 degrees away from the
            // correction axis, the velocity is replaced by the correction alone instead of working
            // against it.
            if (Mathf.Abs(angle) > 5f && velocityForceAngle > 90f)
            {
                currentAngularVelocity = force * Mathf.Sign(angle) * (1f - angleDiff) * rotationAxis * Time.deltaTime;
            }
        }
        else
        {
            // Within 1 degree of upright, the spin is bled off at slowdown units per second, e.g.
            // 10 per second.
            currentAngularVelocity = Vector3.MoveTowards(currentAngularVelocity, Vector3.zero, slowdown * Time.deltaTime);
        }
        
        // Velocity is treated as degrees per second, so each component is scaled by deltaTime
        // before rotating.
        transform.Rotate(currentAngularVelocity.x * Time.deltaTime, currentAngularVelocity.y * Time.deltaTime, currentAngularVelocity.z * Time.deltaTime, Space.Self);
    }
}
