/*
 * Records the player's car to a local replay file and saves it when a run ends. StartRecording
 * rebuilds the ReplayObject's component list and stops any previous recording. For a logged-in
 * player it then opens storage at the replays service's local path with a ".current" suffix and
 * records into it. StopRecording ends the recording, releases the file and stops any ghost
 * playback in the scene. For a better score by a logged-in player, it also asks the replays
 * service to save the run with its time and the selected track. Errors while opening or saving are
 * logged, not thrown.
 */
using System;
using System.IO;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.TrackPaths.Configs;
using DRIVE.Utils;
using UltimateReplay;
using UltimateReplay.Storage;
using UnityEngine;

namespace DRIVE.Rally.Car
{
    [RequireComponent(typeof(ReplayObject))]
    public class PlayerCarRecorder : MonoBehaviour
    {
        [HideInInspector] public ReplayObject replayObject;
        
        private ReplayStorage recordStorage;
        private UltimateReplay.ReplayRecordOperation recordOp;
    
        private void Awake()
        {
            replayObject = GetComponent<ReplayObject>();
        }

        public void OnDestroy()
        {
            CleanUp();
            recordStorage?.Dispose();
            recordStorage = null;
        }
    
        public void StartRecording()
        {
            // The rebuild runs before the login check, so it happens even when nothing will be
            // recorded.
            replayObject.RebuildComponentList();
            CleanUp();
        
            if (!PFService.Get<AuthService>().IsLoggedIn)
            {
                return;
            }
        
            try
            {
                string filePath = PFService.Get<ReplaysService>().GetLocalReplayFilePath();
                recordStorage = ReplayFileStorage.FromFile(filePath + ".current");
                recordOp = UltimateReplay.ReplayManager.BeginRecording(recordStorage, replayObject);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Called with no arguments, this saves the run with an infinite time.
        /// </summary>
        public void StopRecording(bool isBetterScore = true, float playerTime = float.PositiveInfinity)
        {
            // CleanUp runs first, so the recording storage is disposed before SaveLocalReplay is
            // called.
            CleanUp();
            
            TrackPathDefinition trackPath = MonoBehaviourSingleton<BiomesManager>.Get.SelectedTrack.SelectedTrackDefinition;
            
            // stop ghost
            GhostCarPlayback ghostCarPlayback = FindAnyObjectByType<GhostCarPlayback>();
            
            if (ghostCarPlayback)
            {
                ghostCarPlayback.ForceStop();
            }
            
            try
            {
                if (isBetterScore && PFService.Get<AuthService>().IsLoggedIn)
                {
                    PFService.Get<ReplaysService>().SaveLocalReplay(playerTime, trackPath);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        private void CleanUp()
        {
            if (recordOp != null)
            {
                recordOp.StopRecording();
                recordOp = null;
            }

            if (recordStorage != null)
            {
                recordStorage.Dispose();
                recordStorage = null;
            }
        }

        /// <summary>
        /// Opens the file for reading with FileShare.None. Any IOException, including
        /// FileNotFoundException for a missing file, logs its message and returns true; other
        /// exceptions propagate to the caller.
        /// </summary>
        protected virtual bool IsFileLocked(string file)
        {
            try
            {
                using (Stream fs = new FileStream(file,FileMode.Open,FileAccess.Read,FileShare.None))
                {
                    fs?.Close();
                }
            }
            catch (IOException ex)
            {
                Debug.LogError(ex.Message);
                return true;
            }

            return false;
        }
    }
}
