/*
 * Switches every dust object on while the car's speed is at least 7 units per second and off below
 * that, rechecking each frame.
 */
using UnityEngine;

public class DustActivation : MonoBehaviour
{
    public Rigidbody car;
    public GameObject[] dust;
    void Update()
    {
        // A speed of exactly 7 already counts as fast enough.
        if (car.velocity.magnitude >= 7)
        {
            for (int i = 0; i < dust.Length; i++)
            {
                dust[i].SetActive(true);
            }
           
        }
        else
        {
            for (int i = 0; i < dust.Length; i++)
            {
                dust[i].SetActive(false);
            }
        }

    }
}
