// Stand-in for the Logitech Gaming SDK wrapper LogitechGSDK (the steering wheel and LCD parts):
// no wheel and no LCD is connected here unless a test connects a wheel (see
// Logitech.StandIn.SteeringWheelStandIn); then the wheel at index 0 is connected and holds the
// effects played on it. Without one, initialisation fails, nothing is connected and every effect
// call reports that it did not play.
using Logitech.StandIn;

public static partial class LogitechGSDK
{
    /// <summary>The force type of the slippery road effect.</summary>
    private const int SlipperyRoadForce = 7;

    public static bool LogiSteeringInitialize(bool ignoreXInputControllers) => Wheel != null;

    public static void LogiSteeringShutdown() { }

    public static bool LogiUpdate() => Wheel != null;

    public static bool LogiIsConnected(int index) => WheelAt(index) != null;

    public static bool LogiIsPlaying(int index, int forceType)
        => forceType == SlipperyRoadForce && WheelAt(index)?.SlipperyRoad != null;

    public static bool LogiPlaySpringForce(int index, int offsetPercentage, int saturationPercentage, int coefficientPercentage)
        => Play(index, w => w.Spring = (offsetPercentage, saturationPercentage, coefficientPercentage));

    public static bool LogiStopSpringForce(int index) => Play(index, w => w.Spring = null);

    public static bool LogiPlayDirtRoadEffect(int index, int magnitudePercentage) => Play(index, w => w.DirtRoad = magnitudePercentage);

    public static bool LogiStopDirtRoadEffect(int index) => Play(index, w => w.DirtRoad = null);

    public static bool LogiPlaySlipperyRoadEffect(int index, int magnitudePercentage) => Play(index, w => w.SlipperyRoad = magnitudePercentage);

    public static bool LogiStopSlipperyRoadEffect(int index) => Play(index, w => w.SlipperyRoad = null);

    public static bool LogiPlayFrontalCollisionForce(int index, int magnitudePercentage) => Play(index, w => w.FrontalCollision = magnitudePercentage);

    public static bool LogiPlayLeds(int index, float currentRPM, float rpmFirstLedTurnsOn, float rpmRedLine)
        => Play(index, w => w.Leds = (currentRPM, rpmFirstLedTurnsOn, rpmRedLine));

    public static bool LogiLcdIsConnected(int lcdType) => false;

    public static bool LogiLcdMonoSetText(int lineNumber, string text) => false;

    public static bool LogiLcdColorSetText(int lineNumber, string text, int red, int green, int blue) => false;

    private static SteeringWheelStandIn.Connected Wheel => SteeringWheelStandIn.Current;

    private static SteeringWheelStandIn.Connected WheelAt(int index) => index == 0 ? Wheel : null;

    private static bool Play(int index, System.Action<SteeringWheelStandIn.Connected> effect)
    {
        var wheel = WheelAt(index);
        if (wheel == null) return false;
        effect(wheel);
        return true;
    }
}
