/*
 * Carries a download's outcome: either an error message in replayTitle with isError set, or a
 * catalog item's title and description plus the path of the saved replay file.
 */
using PlayFab;
using PlayFab.EconomyModels;
using UnityEngine;

using Cysharp.Threading.Tasks;
using UnityEngine.Networking;
using Content = PlayFab.EconomyModels.Content;

namespace DRIVE.PlayFab.Services.Replays
{
    public class ReplayReplayData
    {
        public string replayTitle;
        public string replayDescription;
        public string replayFilePath;
        public bool isError;

        /// <summary>
        /// Only replayTitle and isError are set; replayDescription and replayFilePath stay null.
        /// </summary>
        public ReplayReplayData(string error)
        {
            replayTitle = error;
            isError = true;
        }

        public ReplayReplayData(CatalogItem item, string savedFilePath)
        {
            replayTitle = item.Title["NEUTRAL"];
            replayDescription = item.Description["NEUTRAL"];
            replayFilePath = savedFilePath;

            isError = false;
        }
    }
}
