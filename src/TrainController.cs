/*
 * Runs a level crossing that is live on roughly half of the loads. When it is chosen at Start, the
 * barriers are set, the lights cycle with the sound signal on, and either trigger can start the
 * train. The first trigger entry starts MoveTrain and deactivates both triggers. The train is
 * placed at startPosition on its local x, moved until it has covered distanceToMove and then
 * hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrainController : MonoBehaviour
{
    [SerializeField] OnTriggerEnterEvent trigger;
    [SerializeField] OnTriggerEnterEvent trigger2;
    [SerializeField] Transform train;
    [SerializeField] float startPosition;

    [SerializeField] Transform barrierFront;
    [SerializeField] Transform barrierBack;

    [SerializeField] float distanceToMove = 100;
    [SerializeField] float speed = 50;

    [SerializeField] GameObject[] lightObjects;
    [SerializeField] float lightDelay = 0.5f;
    int lightIndex = 0;
    [SerializeField] GameObject soundSignal;

    bool trainOn;

    void Start()
    {
        // Random.value lies in [0, 1], so each outcome has about an even chance.
        if (Random.value > 0.5f) { SetTrainOn(); }
    }

    void SetTrainOn() {
        barrierFront.localRotation = Quaternion.Euler(0, 0, 0);
        barrierBack.localRotation = Quaternion.Euler(0, 0, 0);
        StartCoroutine(StartLights());
        trigger.onTriggerEnter.AddListener(StartTrain);
        trigger2.onTriggerEnter.AddListener(StartTrain);
        trainOn = true;
    }

    /// <summary>
    /// Listeners are only added when the crossing is live, so removal is only attempted then.
    /// </summary>
    private void OnDisable() {
        if (trainOn) 
        { 
            trigger.onTriggerEnter.RemoveListener(StartTrain);
            trigger2.onTriggerEnter.RemoveListener(StartTrain);
        }
    }

    IEnumerator StartLights() {
        soundSignal.SetActive(true);
        while (true)
        {
            for (int i = 0; i < lightObjects.Length; i++)
            {
                // Exactly one light is active at a time. With three lights and a lightDelay of
                // 0.5, each light stays lit for 0.5 s in a 1.5 s cycle, and an empty array just
                // resets the index.
                lightObjects[i].SetActive(i == lightIndex);
            }

            lightIndex++;
            if (lightIndex >= lightObjects.Length) { lightIndex = 0; }
            yield return new WaitForSeconds(lightDelay);
        }
    }

    void StartTrain(Collider collider) {
        StartCoroutine(MoveTrain());
        // Disabling both triggers keeps a later entry from starting a second MoveTrain.
        trigger.gameObject.SetActive(false);
        trigger2.gameObject.SetActive(false);
    }

    IEnumerator MoveTrain() {
        train.localPosition = new Vector3(startPosition, train.localPosition.y, train.localPosition.z);
        train.gameObject.SetActive(true);
        float movedDistance = 0;
        while (movedDistance < distanceToMove) {
            train.Translate(Vector3.right * speed * Time.deltaTime, Space.Self);
            // The distance is the absolute local x offset from the start, so either direction
            // counts. At the defaults, 100 / 50 gives about 2 s of travel.
            movedDistance = Mathf.Abs(train.localPosition.x - startPosition);
            yield return null;
        }
        train.gameObject.SetActive(false);
    }


}
