/*
 * Steps through a list of car objects, hiding the current one and showing the next; ShowcaseCar
 * bundles a car's body, wheel transforms and material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShowcaseCarSwitcher : MonoBehaviour
{
    public Material sharedMaterial;
  
    public List<ShowcaseCar> carsList;
    private int currentCarIndex;
    
    public void NextCar()
    {
        // The index starts at 0 and stops at the last car, so the first car is expected to be the
        // one visible at the start.
        if (currentCarIndex >= carsList.Count - 1) return;

        carsList[currentCarIndex].carObject.SetActive(false);
        currentCarIndex++;
        carsList[currentCarIndex].carObject.SetActive(true);
    }
}


[Serializable]
public class ShowcaseCar
{
    public GameObject carObject;
    public List<Transform> wheelObjects;
    public Material carMaterial;
}
