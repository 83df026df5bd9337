/*
 * Activates the cars in array order, one every delay seconds after an initial delay. A 0.1 s gap
 * comes before each car after the first, so with delay 5 the cars appear at 5, 10.1 and 15.2 s.
 */
using System.Collections;
using UnityEngine;

public class CarSwitcher : MonoBehaviour
{
    [SerializeField]
    private float delay = 5;
    [SerializeField]
    private GameObject[] cars;

    private void Start()
    {
        StartCoroutine("SwitchCars");
    }

    private IEnumerator SwitchCars()
    {
        int carIndex = 0;

        //wait for beggining of first camera
        yield return new WaitForSeconds(delay);

        while (carIndex < cars.Length)
        {
            if (carIndex > 0)
            {
                yield return new WaitForSeconds(0.1f);
            }

            cars[carIndex].SetActive(true);
            carIndex++;
            yield return new WaitForSeconds(delay);

        }



    }



}
