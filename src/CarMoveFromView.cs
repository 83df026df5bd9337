/*
 * Waits delay seconds after enabling, then unfreezes the rigidbody and pushes it forward along its
 * own axis, so the same delay sets both the wait and how long the push lasts.
 */
using System.Collections;
using UnityEngine;

public class CarMoveFromView : MonoBehaviour
{
    [SerializeField]
    private float delay = 5;
    [SerializeField]
    private float force = 1000;

    private Rigidbody rb;
    [SerializeField]
    private NWH.WheelController3D.WheelController[] wheels;


    private void OnEnable()
    {
        rb = GetComponent<Rigidbody>();
        StartCoroutine("MoveCar");
    }


    private IEnumerator MoveCar()
    {
        //wait for camera to pass
        yield return new WaitForSeconds(delay);
        
        float timer = 0;

        //enable the car
        rb.constraints = RigidbodyConstraints.None;

        //move the car

        while (timer < delay)
        {
            // Force is scaled per physics step; with force 1000 and a 0.02 s fixed step, each step
            // adds 20. The timer counts fixed-step time, so a delay of 5 gives 250 pushes.
            rb.AddRelativeForce(Vector3.forward * force * Time.fixedDeltaTime);
            timer += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForSeconds(delay * 2);

    }



}
