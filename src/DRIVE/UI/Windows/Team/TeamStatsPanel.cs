/*
 * Fills four stat rows from a team definition: founded, copilot name, car name and the status
 * enum's name. The inspector order of carStatElements decides which row shows which value, and
 * fewer than four elements make the indexing throw ArgumentOutOfRangeException.
 */
using System.Collections.Generic;
using DG.Tweening;
using DRIVE.CarSetups.Presets;
using DRIVE.UI.Elements;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using UnityEngine;

namespace DRIVE.UI.Windows.Team
{
    public class TeamStatsPanel : MonoBehaviour
    {
        public List<CarStatElement> carStatElements = new List<CarStatElement>();

        public void UpdatePanel(TeamDefinition teamDefinition)
        {
            carStatElements[0].UpdateElement(teamDefinition.founded);
            carStatElements[1].UpdateElement(teamDefinition.copilotConfig.copilotName);
            carStatElements[2].UpdateElement(teamDefinition.teamCar.carName);
            carStatElements[3].UpdateElement(teamDefinition.status.ToString());
        }
    }
}
