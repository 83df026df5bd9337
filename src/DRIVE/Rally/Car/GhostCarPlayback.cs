/*
 * Plays back an opponent's recorded run on a ghost car. StartPlayback first stops any earlier
 * playback, then returns early unless the player is logged in and the replays service holds an
 * available opponent replay. Otherwise it loads the ghost visuals, gives the ghost the player
 * recorder's replay identity, opens the replay file and starts playback. The playback operation
 * and file storage are shared state: CleanUp stops and releases both, the end handler hides the
 * ghost and releases only the storage, and ForceStop hides the ghost and cleans up.
 */
using System;
using Cysharp.Threading.Tasks;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Cache;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.Rally.Managers;
using DRIVE.Utils;
using UltimateReplay.Storage;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DRIVE.Rally.Car
{
    [RequireComponent(typeof(UltimateReplay.ReplayObject))]
    public class GhostCarPlayback : MonoBehaviour
    {
        [HideInInspector] public UltimateReplay.ReplayObject replayObject;
        
        private ReplayStorage playbackStorage;
        private UltimateReplay.ReplayPlaybackOperation playbackOp;
    
        private void Awake()
        {
            replayObject = GetComponent<UltimateReplay.ReplayObject>();
        }

        public void OnDestroy()
        {
            CleanUp();
            playbackStorage?.Dispose();
            playbackStorage = null;
        }
    
        /// <summary>
        /// The component list is rebuilt after Load so that the components of the freshly loaded
        /// parts are included.
        /// </summary>
        public async UniTask Prepare()
        {
            var presetConfig = PFService.Get<ReplaysService>().GetReplayPresetConfig();
            
            await GetComponent<GhostCarVisualController>().Load(presetConfig);
            
            replayObject.RebuildComponentList();
        }

        /// <summary>
        /// This method is async void, so callers cannot await the visual load or the start of
        /// playback.
        /// </summary>
        public async void StartPlayback()
        {
            CleanUp();
            
            if (!PFService.Get<AuthService>().IsLoggedIn)
            {
                return;
            }
            
            ReplayCacheData replayCache = PFService.Get<ReplaysService>().opponentReplayData;
        
            if (replayCache == null || !replayCache.IsAvailable())
            {
                return;
            }

            await Prepare();
            replayObject.gameObject.SetActive(true);
        
            var playerReplayObject = MonoBehaviourSingleton<GameplayManager>.Get.CurrentCarController.CarRecorder.replayObject;

            // The ghost takes the same replay identity as the player's recorder object.
            UltimateReplay.ReplayObject.CloneReplayObjectIdentity(playerReplayObject, replayObject);
        
            playbackStorage = ReplayFileStorage.FromFile(replayCache.replayFilePath);

            // The operation is kept so that CleanUp, ForceStop or a later StartPlayback can stop
            // it.
            playbackOp = UltimateReplay.ReplayManager.BeginPlayback(playbackStorage, playerReplayObject, replayObject);

            playbackOp.OnPlaybackEnd.AddListener(OnGhostPlaybackEnd);
        }

        public void ForceStop()
        {
            replayObject.gameObject.SetActive(false);
            CleanUp();
        }
        
        private void CleanUp()
        {
            if (playbackOp != null)
            {
                playbackOp.StopPlayback();
                playbackOp = null;
            }

            if (playbackStorage != null)
            {
                playbackStorage.Dispose();
                playbackStorage = null;
            }
        }

        /// <summary>
        /// playbackOp is left set here, so a later CleanUp still calls StopPlayback on it.
        /// </summary>
        private void OnGhostPlaybackEnd()
        {
            replayObject.gameObject.SetActive(false);
            playbackStorage?.Dispose();
            playbackStorage = null;
        }
    }
}
