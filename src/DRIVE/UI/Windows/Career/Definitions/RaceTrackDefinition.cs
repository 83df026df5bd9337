/*
 * A serializable pair of a track path and the reward earned on it, listed in a race definition.
 */
using System;
using DRIVE.TrackPaths.Configs;

namespace DRIVE.UI.Windows.Career.Definitions
{
    [Serializable]
    public class RaceTrackDefinition
    {
        public TrackPathDefinition trackPathDefinition;
        public RaceReward reward;
    }
}
