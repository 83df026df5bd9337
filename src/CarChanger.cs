/*
 * Switches between a fixed set of cars and steps the quality level, driven by player 0's Rewired
 * input actions. OnEnable subscribes both handlers and OnDisable removes them. CarChange hides the
 * current car, shows the next one and updates the "n/total" label. It then notifies the
 * checkpoints manager and the camera, and resets the new car at this object's transform. Instance
 * points at the last-awakened CarChanger.
 */
using UnityEngine;
using DRIVE.Rally.Car;
using DRIVE.Checkpoints;
using DRIVE.Rally.Camera;
using Rewired;
using UnityEngine.UI;

public class CarChanger : MonoBehaviour
{
    public static CarChanger Instance;
    [SerializeField] private CarController[] carControllers;
    [SerializeField] private CheckpointsManager checkpointsManager;
    [SerializeField] private CameraCarFollower cameraCarFollower;

    [SerializeField] private Text currentCarText;

    /// <summary>
    /// Returns the physics id of the car that is currently active.
    /// </summary>
    public int CurrentCarId
    {
        get
        {
            return carControllers[currentCar].CarPhysicsId;
        }
    }

    private int currentCar;

    private Player player;

    private void Awake()
    {
        Instance = this;
    }
    private void OnEnable()
    {
        player = ReInput.players.GetPlayer(0);
        player.AddInputEventDelegate(QualityChange, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Quality Change");
        player.AddInputEventDelegate(CarChange, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Car Change");
        // The label is 1-based, so index 0 of 3 cars reads "1/3".
        currentCarText.text = string.Format("{0}/{1}", currentCar + 1, carControllers.Length);
    }

    private void OnDisable()
    {
        if (player != null)
        {
            player.RemoveInputEventDelegate(QualityChange);
            player.RemoveInputEventDelegate(CarChange);
        }
    }

    private void CarChange(InputActionEventData data)
    {
        carControllers[currentCar].gameObject.SetActive(false);
        currentCar++;
        if (currentCar >= carControllers.Length)
        {
            // Wraps back to the first car after the last.
            currentCar = 0;
        }
        currentCarText.text = string.Format("{0}/{1}", currentCar + 1, carControllers.Length);
        carControllers[currentCar].gameObject.SetActive(true);
        // checkpointsManager is optional; Unity's bool conversion skips it when it is unassigned
        // or destroyed.
        if (checkpointsManager)
        {
            checkpointsManager.ChangeCar();
        }
        cameraCarFollower.ChangeCar(carControllers[currentCar]);
        // The newly shown car is placed at this object's transform.
        carControllers[currentCar].ResetCar(transform, false);
    }

    private void QualityChange(InputActionEventData data)
    {
        int level = QualitySettings.GetQualityLevel();
        // Steps the quality level down by one and wraps from below 0 to 2, so starting from level
        // 2 the cycle is 2, 1, 0, 2.
        level--;
        if (level < 0)
        {
            level = 2;
        }
        QualitySettings.SetQualityLevel(level);
    }
}
