/*
 * Asset for one career race class: its id, localization keys built from the class type, summary
 * and magazine text lists, and its races. Status comes from the races' own statuses and, for later
 * classes, from the class before it in the team's list.
 */
using System.Collections.Generic;
using DRIVE.CarSetups.Core;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Definitions
{
    [CreateAssetMenu(fileName = "RaceClassDefinition", menuName = "#DRIVE/Career/Race Class")]
    public class RaceClassDefinition : ScriptableObject
    {
        public enum RaceClassStatus
        {
            NotCompleted = 0,
            Completed = 1,
            Locked = 2
        }
        
        public int           index;
        public string        id;
        public Sprite        raceClassLogo;
        public List<string>  raceSummaryTitles    = new List<string>();
        public List<string>  raceSummarySubtitles = new List<string>();
        public List<string>  raceMagazineTitles  = new List<string>();
        public ClassType     classType;
        public List<RaceDefinition> races;

        public string RaceClassNameKey => $"race.class.name.{classType}";
        public string RaceClassDescriptionKey => $"race.class.description.{classType}";
        
        private void CheckForUniqueID(){}

        /// <summary>
        /// Completed wins whenever every race is completed, which includes an empty races list.
        /// Otherwise the team's first class stays NotCompleted, and any other class is Locked until
        /// its predecessor is Completed.
        /// </summary>
        public RaceClassStatus GetRaceClassStatus(TeamDefinition team)
        {
            var classStatus = RaceClassStatus.NotCompleted;

            if (id == team.raceClasses[0].id)
            {
                classStatus = RaceClassStatus.NotCompleted;
            }

            if (races.TrueForAll(r => r.GetRallyRaceStatus() == RaceDefinition.RaceTrackStatus.Completed))
            {
                classStatus = RaceClassStatus.Completed;
            }
            else if(id != team.raceClasses[0].id)
            {
                // The predecessor sits at index (int)classType - 1, so a class whose enum value is
                // 2 consults raceClasses[1], and that call recurses the same way down to the first
                // class.
                classStatus = team.raceClasses[(int)classType-1].GetRaceClassStatus(team) == RaceClassStatus.Completed ? RaceClassStatus.NotCompleted : RaceClassStatus.Locked;
            }
            return classStatus;
        }
    }
}
