/*
 * Holds the catalog item id and first content URL returned by an upload.
 */
using PlayFab;
using PlayFab.EconomyModels;
using UnityEngine;

using Cysharp.Threading.Tasks;
using UnityEngine.Networking;
using Content = PlayFab.EconomyModels.Content;

namespace DRIVE.PlayFab.Services.Replays
{
    public class ReplayFileData
    {
        public string fileId;
        public string fileUrl;
    }
}
