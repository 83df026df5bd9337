/*
 * Rights a tilted car. Space applies a large test torque. In FixedUpdate, each physics step
 * measures the tilt. When the car leans but is not upside down, it adds torque toward upright with
 * the same heading. It raises angular drag while the car spins nearly upright. The public fields
 * mirror these values for the inspector.
 */
using UnityEngine;

public class FlipProtectionTest : MonoBehaviour
{
    public bool carFlipping;

    public bool flipCar = true;

    public float carDotValue;

    public float angularVelocity;

    public float velocityForceAngle;

    Rigidbody rigidbody;

    // Start is called before the first frame update
    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            rigidbody.AddRelativeTorque(100000 * rigidbody.mass * new Vector3(-50, 0, -30));
        }
    }

    private void FixedUpdate()
    {
        // The dot product is 1 when upright, 0 on the car's side and negative when upside down.
        carDotValue = Vector3.Dot(transform.up, Vector3.up);

        angularVelocity = rigidbody.angularVelocity.magnitude;

        // A dot of 0.9 is about 26 degrees of tilt. At 0 or below, on its side or inverted, no
        // correction is applied.
        if (flipCar && carDotValue < 0.9f && carDotValue > 0)
        {
            // Computes the rotation that takes the current orientation to upright while keeping
            // the heading of the forward direction.
            Quaternion rot = Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, Vector3.up), Vector3.up) * Quaternion.Inverse(transform.rotation);
            rot.Normalize();
            rot.ToAngleAxis(out float m_Angle, out Vector3 axis);

            velocityForceAngle = Vector3.Angle(rigidbody.angularVelocity, axis);

            // Torque is added only when the spin points more than 45 degrees away from the
            // correction axis or is slower than 2 rad/s. This keeps an existing rotation toward
            // upright from being pushed further.
            if (velocityForceAngle > 45 || angularVelocity < 2)
            {
                // Strength grows with tilt: a dot of 0.5 gives half the torque of a dot near 0.
                rigidbody.AddTorque(1000 * Mathf.Sign(m_Angle) * rigidbody.mass * (1f - (carDotValue)) * axis * Time.fixedDeltaTime);
            }
            carFlipping = true;
        }
        else
        {
            carFlipping = false;
        }

        // Above 0.25 rad/s with a dot over 0.8, drag rises to 2.5 to damp the spin; otherwise it
        // returns to 0.5.
        if (angularVelocity > 0.25f && carDotValue > 0.8f)
        {
            rigidbody.angularDrag = 2.5f;
        }
        else
        {
            rigidbody.angularDrag = 0.5f;
        }
    }
}
