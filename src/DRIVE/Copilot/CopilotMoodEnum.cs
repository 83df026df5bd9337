namespace DRIVE.Copilot
{
    /// <summary>
    /// The co-driver's mood, which picks the take of a line. Neutral must stay 0: a forced mood of
    /// 0 means "use the current mood". CopilotVoiceOverConfig falls back from a missing mood to
    /// its neighbour (Angry + 1, Negative - 1, Positive + 1, Excited - 1), so Angry and Negative,
    /// and Positive and Excited, must stay side by side in this order.
    /// </summary>
    public enum CopilotMoodEnum
    {
        Neutral,
        Angry,
        Negative,
        Positive,
        Excited
    }
}
