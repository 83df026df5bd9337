/*
 * Plays the "DoorOpening" clip on this object's Animation component each time E is pressed.
 */
using UnityEngine;

public class DoorController : MonoBehaviour
{
    private Animation doorAnimation;

    void Start()
    {
        doorAnimation = GetComponent<Animation>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            doorAnimation.Play("DoorOpening");
        }
    }
}
