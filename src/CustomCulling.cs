/*
 * Distance culling for a set of transforms: Awake adds the direct children of each container to
 * the serialized list, Start hides them all, and each frame shows an object only while it lies
 * within 100 units of the car. If no car is assigned, Update returns early and the objects keep
 * their last state.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.Rally.Car;
using UnityEngine;

public class CustomCulling : MonoBehaviour
{
    [SerializeField] private List<Transform> containers;
    [SerializeField] private List<Transform> objects;

    [SerializeField] private Vector3 carPosition;
    [SerializeField] private CarController car;

    private void Awake()
    {
        foreach (var container in containers)
        {
            // Enumerating a Transform yields only its direct children, so deeper descendants are
            // not culled individually.
            objects.AddRange(container.Cast<Transform>());
        }
    }

    private void Start()
    {
        foreach (var obj in objects)
        {
            obj.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (car)
        {
            carPosition = car.transform.position;
        }

        if (!car)
        {
            return;
        }

        foreach (var obj in objects)
        {
            // The comparison is strict, so an object exactly 100 units away is hidden.
            obj.gameObject.SetActive(Vector3.Distance(obj.position, carPosition) < 100);
        }
    }
}
