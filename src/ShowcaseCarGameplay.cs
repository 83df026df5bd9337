/*
 * Shows several car bodies one after another on a single shared wheel rig. Start collects the four
 * WheelControllers under the parent by name, hides the parent's Meshes, shows only the first car
 * and fits each wheel to it. Pressing F8 or calling PlayIt runs ShowcaseCars, which resets to the
 * first car, holds it and then steps through the rest with NextCar. Fitting a car moves each wheel
 * to that car's wheel x and z, gives the controller the car's wheel object as its visual and, if
 * switchMaterials is set, copies the car's material into sharedMaterial.
 */
using System.Collections.Generic;
using NWH.WheelController3D;
using UnityEngine;

public class ShowcaseCarGameplay : MonoBehaviour
{
    public Material sharedMaterial;
    public bool switchMaterials;

    /// <summary>
    /// Start appends FL, FR, RL, RR to whatever the list already holds, and each car's wheelObjects
    /// are matched to this list by index.
    /// </summary>
    public List<WheelController> wheels;

    public List<ShowcaseCar> carsList;
    public GameObject recorderCamera;
    private int currentCarIndex;
    private bool playing;
    public float carChangeDelay = 2f;

    void Start()
    {
        var parent = transform.parent;
        wheels.Add(parent.Find("Wheel FL").GetComponent<WheelController>());
        wheels.Add(parent.Find("Wheel FR").GetComponent<WheelController>());
        wheels.Add(parent.Find("Wheel RL").GetComponent<WheelController>());
        wheels.Add(parent.Find("Wheel RR").GetComponent<WheelController>());
        parent.Find("Meshes").gameObject.SetActive(false);
        // carsList needs at least one entry.
        carsList[0].carObject.SetActive(true);
        
        for (int j = 1; j < carsList.Count; j++)
        {
            carsList[j].carObject.SetActive(false);
        }

        for (var index = 0; index < wheels.Count; index++)
        {
            // The rig's wheel height is kept and only x and z come from the car: a car wheel at
            // (-0.8, 0.3, 1.4) with a rig height of 0.5 gives (-0.8, 0.5, 1.4).
            var wheelPos = new Vector3(carsList[0].wheelObjects[index].localPosition.x,
                wheels[index].transform.localPosition.y, carsList[0].wheelObjects[index].localPosition.z);
            wheels[index].transform.localPosition = wheelPos;
            wheels[index].Visual = carsList[0].wheelObjects[index].gameObject;

            if (switchMaterials)
            {
                // Only properties that both shaders share are copied; sharedMaterial keeps its own
                // shader.
                sharedMaterial.CopyMatchingPropertiesFromMaterial(carsList[0].carMaterial);
            }
        }

        if (recorderCamera)
        {
            // The recorder camera is spawned unparented at the world origin.
            Instantiate(recorderCamera, Vector3.zero, Quaternion.identity);
        }
    }

    void Update()
    {
        // The playing check only guards the key; PlayIt itself starts a run whenever it is called.
        if (Input.GetKeyDown(KeyCode.F8) && !playing)
        {
            PlayIt();
        }
    }

    public void PlayIt()
    {
        playing = true;
        StartCoroutine(ShowcaseCars());
    }

    public System.Collections.IEnumerator ShowcaseCars()
    {
        currentCarIndex = 0;
        carsList[currentCarIndex].carObject.SetActive(true);
        for (int j = 1; j < carsList.Count; j++)
        {
            carsList[j].carObject.SetActive(false);
        }
        for (var index = 0; index < wheels.Count; index++)
        {
            var wheelPos = new Vector3(carsList[currentCarIndex].wheelObjects[index].localPosition.x,
                wheels[index].transform.localPosition.y, carsList[currentCarIndex].wheelObjects[index].localPosition.z);
            wheels[index].transform.localPosition = wheelPos;
            wheels[index].Visual = carsList[currentCarIndex].wheelObjects[index].gameObject;

            if (switchMaterials)
            {
                sharedMaterial.CopyMatchingPropertiesFromMaterial(carsList[currentCarIndex].carMaterial);
            }
        }
        // The first car is held for 5 s plus carChangeDelay, which is 7 s at the default.
        yield return new WaitForSeconds(5f + carChangeDelay);

        // The loop runs once per car, but NextCar stops at the last one. With three cars there are
        // two switches, and the third pass only adds one more carChangeDelay on the last car.
        for (var i = 0; i < carsList.Count; i++)
        {
            NextCar();
            yield return new WaitForSeconds(carChangeDelay);
        }
        yield return null;
        playing = false;
    }

    public void NextCar()
    {
        // There is no wrap-around; the last car stays shown.
        if (currentCarIndex >= carsList.Count - 1) return;

        carsList[currentCarIndex].carObject.SetActive(false);
        currentCarIndex++;
        carsList[currentCarIndex].carObject.SetActive(true);
        for (var index = 0; index < wheels.Count; index++)
        {
            var wheelPos = new Vector3(carsList[currentCarIndex].wheelObjects[index].localPosition.x,
                wheels[index].transform.localPosition.y, carsList[currentCarIndex].wheelObjects[index].localPosition.z);
            wheels[index].transform.localPosition = wheelPos;
            wheels[index].Visual = carsList[currentCarIndex].wheelObjects[index].gameObject;

            if (switchMaterials)
            {
                sharedMaterial.CopyMatchingPropertiesFromMaterial(carsList[currentCarIndex].carMaterial);
            }
        }
    }
}
