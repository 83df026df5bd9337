// Stand-in for the Logitech Gaming SDK wrapper LogitechGSDK (the steering wheel and LCD parts):
// no wheel and no LCD is connected here, so initialisation fails, nothing is connected and every
// effect call reports that it did not play.
public static partial class LogitechGSDK
{
    public static bool LogiSteeringInitialize(bool ignoreXInputControllers) => false;

    public static void LogiSteeringShutdown() { }

    public static bool LogiUpdate() => false;

    public static bool LogiIsConnected(int index) => false;

    public static bool LogiIsPlaying(int index, int forceType) => false;

    public static bool LogiPlaySpringForce(int index, int offsetPercentage, int saturationPercentage, int coefficientPercentage) => false;

    public static bool LogiStopSpringForce(int index) => false;

    public static bool LogiPlayDirtRoadEffect(int index, int magnitudePercentage) => false;

    public static bool LogiStopDirtRoadEffect(int index) => false;

    public static bool LogiPlaySlipperyRoadEffect(int index, int magnitudePercentage) => false;

    public static bool LogiStopSlipperyRoadEffect(int index) => false;

    public static bool LogiPlayFrontalCollisionForce(int index, int magnitudePercentage) => false;

    public static bool LogiPlayLeds(int index, float currentRPM, float rpmFirstLedTurnsOn, float rpmRedLine) => false;

    public static bool LogiLcdIsConnected(int lcdType) => false;

    public static bool LogiLcdMonoSetText(int lineNumber, string text) => false;

    public static bool LogiLcdColorSetText(int lineNumber, string text, int red, int green, int blue) => false;
}
