/*
 * Moves a UI dot to mirror the car's ground position: the car's world x and z become the dot's
 * anchored x and y one to one, e.g. a car at (120, 5, -40) puts the dot at (120, -40).
 */
using DRIVE.Rally.Car;
using UnityEngine;

public class DotCarFollower : MonoBehaviour
{
    [SerializeField] private RectTransform dot;

    private CarController carController;
    private Vector2 dotPosition;

    private void Update()
    {
        if (!carController)
        {
            // FindObjectOfType runs every frame until a car is found, and again whenever the found
            // car is destroyed.
            carController = FindObjectOfType<CarController>();
        }

        if (!carController)
        {
            return;
        }

        dotPosition.x = carController.transform.position.x;
        dotPosition.y = carController.transform.position.z;
        dot.anchoredPosition = dotPosition;
    }
}
