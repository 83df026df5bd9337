namespace DRIVE.Copilot
{
    /// <summary>
    /// What a co-driver line is about: race events, hits, sections and the pacenote calls. The
    /// config assets key their clips by these names (ParseStringToVoiceOver), so the names must
    /// stay as they are; None is what an unknown name parses to.
    /// </summary>
    public enum VoiceOverTypeEnum
    {
        None,
        WrongWay,
        OffRoad,
        RaceStart,
        RaceWin,
        PositiveResult,
        NeutralResult,
        CheckpointGood,
        CheckpointBad,
        LightHit,
        Hit,
        BigHit,
        StrongHit,
        HighSpeedSection,
        PrecisionSection,
        Into,
        Dip,
        Jump,
        Left1,
        Left2,
        Left3,
        LeftHairpin,
        LeftSquare,
        Right1,
        Right2,
        Right3,
        RightHairpin,
        RightSquare
    }
}
