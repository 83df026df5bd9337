/*
 * Reads steering input each frame as a raw Unity axis, a raw Rewired axis and a smoothed value,
 * using the gamepad set when Rewired's last active controller is a joystick and the keyboard set
 * otherwise. All three are stored as absolute values, so readings lie in 0..1 before shaping. The
 * smoothed value passes through a deadzone rescale, a response curve and a frame-rate-scaled lerp
 * whose rate ramps up while input is held. The private bar properties and color getters expose
 * these readings, with green marking a smoothed value within 0..1.
 */
using TMPro;
using UnityEngine;

public class SteeringInputTest : MonoBehaviour
{
    #region test

    [Range(0.3f, 2f)]
    public float sensitivity = 1;

    [Range(0.01f, 0.9f)]
    public float deadzone = .1f;

    /// <summary>
    /// Replaced on every Update, so this text only shows before the first frame.
    /// </summary>
    private string InfoBoxMessage = "Enter playmode to view Rewired controller info.";



    private float keyboardInput;
    private float keyboardRewiredInput;
    private float keyboardModifiedInput;
    /// <summary>
    /// Ramp accumulator clamped to 0..1; it returns to 0 on any frame whose deadzoned input is
    /// zero.
    /// </summary>
    private float keyboardInputTime;
    private float KeyboardRawProgressBar { get { return keyboardInput; } }
    private float KeyboardRewiredProgressBar { get { return keyboardRewiredInput; } }
    private float KeyboardProgressBar { get { return keyboardModifiedInput; } }
    [Range(1f, 50f)]
    public float keyboardSensitivity = 20;
    public AnimationCurve keyboardInputCurve;

    private float gamepadInput;
    private float gamepadRewiredInput;
    private float gamepadModifiedInput;
    private float gamepadInputTime;
    private float GamepadRawProgressBar { get { return gamepadInput; } }
    private float GamepadRewiredProgressBar { get { return gamepadRewiredInput; } }
    private float GamepadProgressBar { get { return gamepadModifiedInput; } }
    [Range(1f, 50f)]
    public float gamepadSensitivity = 20;
    public AnimationCurve gamepadInputCurve;

    private void Update()
    {
        // Rebuilt from scratch each frame rather than appended to.
        InfoBoxMessage = $"Rewired detected controller: {Rewired.ReInput.controllers.GetLastActiveController()}";

        if (Rewired.ReInput.controllers.GetLastActiveController() != null)
        {
            InfoBoxMessage += $"\nLast active controller: {Rewired.ReInput.controllers.GetLastActiveController().type}";
        }

        // The early return means only one device set updates per frame; the other keeps its last
        // values.
        if (Rewired.ReInput.controllers.GetLastActiveController() != null && Rewired.ReInput.controllers.GetLastActiveController().type == Rewired.ControllerType.Joystick)
        {
            //GAMEPAD
            gamepadInput = Mathf.Abs(Input.GetAxisRaw("Horizontal"));
            // Taking the absolute value drops direction, so the smoothed value only moves between
            // 0 and positive targets.
            gamepadRewiredInput = Mathf.Abs(Rewired.ReInput.players.GetPlayer(0).GetAxisRaw("Steering"));
            SetModifiedGamepad(ref gamepadModifiedInput, gamepadRewiredInput);





            return;
        }




        //KEYBOARD SMOOTH
        keyboardInput = Mathf.Abs(Input.GetAxisRaw("Horizontal"));
        keyboardRewiredInput = Mathf.Abs(Rewired.ReInput.players.GetPlayer(0).GetAxisRaw("Steering"));
        SetModifiedKeyboard(ref keyboardModifiedInput, keyboardRewiredInput);




    }

    /// <summary>
    /// Shared by both devices in form, but each keeps its own timer, sensitivity and curve, so
    /// their ramps are independent.
    /// </summary>
    private void SetModifiedKeyboard(ref float modifiedInput, float rawValue)
    {
        if (Mathf.Abs(rawValue) < deadzone)
        {
            rawValue = 0.0f;
        }
        else
        {
            // Rescales the range beyond the deadzone to start at 0; with deadzone 0.1, raw 0.55
            // becomes 0.5 and raw 1 stays 1.
            rawValue = (Mathf.Abs(rawValue) - deadzone) / (1.0f - deadzone) * Mathf.Sign(rawValue);
        }

        // Grows by 5 per second, so held input reaches the full ramp after 0.2 s.
        keyboardInputTime = (rawValue == 0.0f) ? 0.0f : keyboardInputTime + Time.deltaTime * 5.0f;
        keyboardInputTime = Mathf.Clamp(keyboardInputTime, 0.0f, 1.0f);

        // While held, the rate rises from half to one and a half times the device sensitivity, so
        // with 20 it goes from 10 to 30; on release the rate is the plain 20.
        var k = (rawValue == 0.0f) ? keyboardSensitivity : keyboardSensitivity * Mathf.Lerp(0.5f, 1.5f, keyboardInputTime);
        var t = keyboardInputCurve.Evaluate(Mathf.Abs(rawValue)) * Mathf.Sign(rawValue);
        // Mathf.Lerp clamps its factor to 1; at 60 fps, k 30 and sensitivity 1 give 0.5, halving
        // the gap each frame, and larger factors snap straight to the target.
        modifiedInput = Mathf.Lerp(modifiedInput, t, Time.deltaTime * k * sensitivity);
    }

    private void SetModifiedGamepad(ref float modifiedInput, float rawValue)
    {
        if (Mathf.Abs(rawValue) < deadzone)
        {
            rawValue = 0.0f;
        }
        else
        {
            rawValue = (Mathf.Abs(rawValue) - deadzone) / (1.0f - deadzone) * Mathf.Sign(rawValue);
        }

        gamepadInputTime = (rawValue == 0.0f) ? 0.0f : gamepadInputTime + Time.deltaTime * 5.0f;
        gamepadInputTime = Mathf.Clamp(gamepadInputTime, 0.0f, 1.0f);

        var k = (rawValue == 0.0f) ? gamepadSensitivity : gamepadSensitivity * Mathf.Lerp(0.5f, 1.5f, gamepadInputTime);
        var t = gamepadInputCurve.Evaluate(Mathf.Abs(rawValue)) * Mathf.Sign(rawValue);
        modifiedInput = Mathf.Lerp(modifiedInput, t, Time.deltaTime * k * sensitivity);
    }





    private Color GetLightGrey()
    {
        return new Color(0.65f, 0.65f, 0.65f);
    }

    private Color GetKeyboardColor()
    {
        return GetColor(keyboardModifiedInput);
    }

    private Color GetGamepadColor()
    {
        return GetColor(gamepadModifiedInput);
    }

    /// <summary>
    /// Inclusive at both ends: a value of exactly 0 or 1 is green, while curve output above 1 or
    /// below 0 is red.
    /// </summary>
    private Color GetColor(float value)
    {
        if (0.0f <= value && value <= 1.0f)
        {
            return Color.green;
        }

        return Color.red;
    }



    #endregion
}
