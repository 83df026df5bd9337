/*
 * On enable, gets Rewired player 0, subscribes handlers to the Quality Change and Hide UI button
 * presses, and shows the device identifier; on disable, removes both handlers. Quality Change
 * steps down one quality level and wraps below 0 to level 2; Hide UI flips every found Canvas.
 */
using NWH.WheelController3D;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class TestCanvas : MonoBehaviour
{
    [Header("UI Temporary Stuff")]
    public Color wheelGroundedColor;
    public Color wheelNotGroundedColor;
    public Color additionalColor;

    public GameObject flipIcon;
    public Image diffIcon;
    public Text diffText;
    public Text carsText;     //referance towards all cars active at the time
    public Text idText;
    public Image[] wheelLeftGroundedImage;
    public Image[] wheelRightGroundedImage;

    public Text[] wheelLeftSpin;
    public Text[] wheelRightSpin;

    private Player player;

    private void OnEnable()
    {
        player = ReInput.players.GetPlayer(0);
        player.AddInputEventDelegate(QualityChange, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Quality Change");
        player.AddInputEventDelegate(HideUI, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hide UI");

        idText.text = SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Relies on player having been set by OnEnable.
    /// </summary>
    private void OnDisable()
    {
        player.RemoveInputEventDelegate(QualityChange);
        player.RemoveInputEventDelegate(HideUI);
    }

    private void QualityChange(InputActionEventData data)
    {
        int quality = QualitySettings.GetQualityLevel();
        // Sequence from level 2 is 2, 1, 0, 2; the wrap target is fixed at 2 whatever the number
        // of levels.
        quality--;
        if(quality < 0)
        {
            quality = 2;
        }

        QualitySettings.SetQualityLevel(quality);
    }

    private void HideUI(InputActionEventData data)
    {
        var canvasses = FindObjectsOfType<Canvas>();

        // Each canvas is flipped on its own, so canvases already hidden become visible.
        foreach (var item in canvasses)
        {
            item.enabled = !item.enabled;
        }
    }
}
