/*
 * Bridges the car's state to a steering wheel through static LogitechGSDK calls. Start initialises
 * the SDK and stops the spring, dirt-road and slippery-road effects. ForceFeedbackUpdate maps its
 * inputs to effect strengths, the LEDs and any attached LCD, and FrontCollision plays a one-off
 * jolt. OnDestroy stops the effects and shuts the SDK down. Every call targets device index 0.
 */
using DRIVE.Utils;
using UnityEngine;

public class ForceFeedbackManager : MonoBehaviourSingleton<ForceFeedbackManager>
{
    private const int SlipperyRoadForceType = 7;

    private void Start()
    {
        LogitechGSDK.LogiSteeringInitialize(true);
        LogitechGSDK.LogiStopSpringForce(0);
        LogitechGSDK.LogiStopDirtRoadEffect(0);
        LogitechGSDK.LogiStopSlipperyRoadEffect(0);
        
    }

    /// <summary>
    /// SDK cleanup runs after the base singleton teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        LogitechGSDK.LogiStopSpringForce(0);
        LogitechGSDK.LogiStopDirtRoadEffect(0);
        LogitechGSDK.LogiStopSlipperyRoadEffect(0);
        LogitechGSDK.LogiSteeringShutdown();
    }

    public void ForceFeedbackUpdate(float spring, float dirt, float slip, float rpm, float rpmMin, float rpmMax)
    {
        // LogiUpdate must succeed and the wheel must be connected; otherwise the method returns
        // without sending anything.
        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(0))
        {
            // Inputs are scaled to integers, e.g. spring 0.4 gives 30, which is passed as both of
            // the last two spring arguments with a zero offset.
            int springTorque = Mathf.RoundToInt(spring * 75.0f);
            LogitechGSDK.LogiPlaySpringForce(0, 0, springTorque, springTorque);
            
            // For example, dirt 0.25 gives a magnitude of 25.
            int dirtMagnitude = Mathf.RoundToInt(dirt * 100.0f);
            LogitechGSDK.LogiPlayDirtRoadEffect(0, dirtMagnitude);
            
            // At or below 0.05 slip, nothing is played, and the slippery effect is stopped only if
            // the SDK reports it as playing. Above the threshold, e.g. slip 0.5 plays magnitude
            // 10.
            if(slip > 0.05f)
            {
                int slipperyMagnitude = Mathf.RoundToInt(slip * 20.0f);
                LogitechGSDK.LogiPlaySlipperyRoadEffect(0, slipperyMagnitude);                
            }
            else if(LogitechGSDK.LogiIsPlaying(0, SlipperyRoadForceType))
            {
                LogitechGSDK.LogiStopSlipperyRoadEffect(0);
            }
            LogitechGSDK.LogiPlayLeds(0, rpm, rpmMin, rpmMax);
            
            if(LogitechGSDK.LogiLcdIsConnected(1))
            {
                // F0 formats rpm with no decimals, e.g. 6543.7 becomes "6544".
                LogitechGSDK.LogiLcdMonoSetText(0, rpm.ToString("F0"));
            }

            if(LogitechGSDK.LogiLcdIsConnected(2))
            {
                LogitechGSDK.LogiLcdColorSetText(0, rpm.ToString("F0"), 255, 255, 0);
            }
        }
    }

    public void FrontCollision(float hitForce)
    {
        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(0))
        {
            // For example, hitForce 0.5 gives 30.
            int collisionForce = Mathf.RoundToInt(60.0f * hitForce);
            LogitechGSDK.LogiPlayFrontalCollisionForce(0, collisionForce);
        }
    }
}
