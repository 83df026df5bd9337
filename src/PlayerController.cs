/*
 * Moves and turns a character with WASD, drives its walk animation flag and fires the car-entry
 * trigger on E.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public float rotationSpeed = 50.0f;
    public float moveSpeed = 5.0f;

    private Animator animator;

    private int SwaggerWalkHash;
    private int EnteringCarHash;

    void Start()
    {
        animator = GetComponent<Animator>();
        // Parameter names are hashed once here so that Update can set them by int.
        SwaggerWalkHash = Animator.StringToHash("SwaggerWalk");
        EnteringCarHash = Animator.StringToHash("EnteringCar");
    }

    void Update()
    {
        bool boolValue = animator.GetBool(SwaggerWalkHash);

        bool keyW = Input.GetKey("w");
        bool keyS = Input.GetKey("s");
        bool keyA = Input.GetKey("a");
        bool keyD = Input.GetKey("d");
        bool keyE = Input.GetKeyDown("e");
        bool isGrounded = IsGrounded();

        // W takes priority over S. Moving requires ground under the character, while turning with
        // A and D also works in the air.
        if (keyW && isGrounded)
        {
            animator.SetBool(SwaggerWalkHash, true);

            // Translate defaults to local space, so the character moves along its facing.
            transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
        }
        else
        if (keyS && isGrounded)
        {
            animator.SetBool(SwaggerWalkHash, true);

            transform.Translate(Vector3.back * moveSpeed * Time.deltaTime);
        }
        else
        {
            // Any frame without grounded W or S clears the walk flag.
            animator.SetBool(SwaggerWalkHash, false);
        }

        if (keyA)
        {
            transform.Rotate(Vector3.up, -Time.deltaTime * rotationSpeed);
        }

        if (keyD)
        {
            transform.Rotate(Vector3.up, Time.deltaTime * rotationSpeed);
        }

        if (keyE)
        {
            animator.SetTrigger(EnteringCarHash);
        }
    }

    /// <summary>
    /// The ground check casts a ray 0.1 units straight down from the pivot, so the pivot must sit
    /// at the feet.
    /// </summary>
    private bool IsGrounded()
    {
        return Physics.Raycast(transform.position, -Vector3.up, 0.1f);
    }
}
