/*
 * Marks one checkpoint on the track. When a car enters its trigger, it computes the gap for the
 * selected car class, stores the time since the last checkpoint in the career, and shows the split
 * on the gameplay window. It then has the copilot react with a mood change and possibly a voice
 * line. The trigger switches off after a hit, and the optional timer icon blinks. Start-line
 * checkpoints accept the car but do nothing.
 */
using System.Collections;
using Cysharp.Threading.Tasks;
using DRIVE.Copilot;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Rally.Car;
using DRIVE.Rally.Managers;
using DRIVE.TrackPaths.Configs;
using DRIVE.UI.Core;
using DRIVE.UI.Windows.Gameplay;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.Checkpoints
{
    public class CheckpointObject : MonoBehaviour
    {
        [SerializeField] private GameObject timerIcon;
        [SerializeField] private Text numberText;
        
        public Mesh arrow;

        private Collider checkpointTrigger;

        protected TrackPathCheckpoint currentCheckpoint;

        [InstaBind] protected Controller controller;

        private void Awake()
        {
            Insta.Init(this);
        }

        /// <summary>
        /// Must run before a car can reach the checkpoint, because OnTriggerEnter reads
        /// currentCheckpoint. It labels the marker with the checkpoint id and re-enables a trigger
        /// switched off by an earlier hit. It also hides the timer icon so the blink sequence
        /// starts from off.
        /// </summary>
        public void Init(TrackPathCheckpoint checkpoint)
        {
            currentCheckpoint = checkpoint;

            numberText.text = $"{currentCheckpoint.id}";
            checkpointTrigger = GetComponent<Collider>();
            checkpointTrigger.enabled = true;
            
            if (timerIcon)
            {
                timerIcon.SetActive(false);
            }
        }
        
        public void CheckpointReached(float gapTime)
        {
            StartCoroutine("HideCheckpoint", gapTime);
        }
        
        private IEnumerator HideCheckpoint(float gapTime)
        {
            // Switching the trigger off first keeps the car from scoring this checkpoint again
            // while still inside it or on a later pass, until Init runs again.
            checkpointTrigger.enabled = false;
            
            var copilot = FindObjectOfType<CopilotController>();
            
            // Negative gaps raise mood by 0.1 to 0.2. Gaps between 0 and 2 lower it by up to 0.04,
            // and gaps over 2 lower it by 0.1 to 0.2. For example, -10 gives 0.1 + 0.1 = 0.2, 1
            // gives -0.02, 3 gives -0.1 because (3 - 5) / 50 clamps to 0, and 10 gives -0.2. A gap
            // of exactly 0 or 2 leaves mood at 0, so the copilot is skipped.
            var mood = 0f;
            var vo = VoiceOverTypeEnum.CheckpointGood;
            if (  gapTime < 0 ) mood = 0.1f + Mathf.Clamp(-gapTime / 50, 0, 0.1f);
            else if (  gapTime > 0 && gapTime < 2) 
            {
                mood = -Mathf.Clamp(gapTime / 50, 0, 0.1f);
                vo = VoiceOverTypeEnum.CheckpointBad;
            }
            else if (  gapTime > 2) 
            {
                mood = -0.1f - Mathf.Clamp((gapTime - 5) / 50, 0, 0.1f);
                vo = VoiceOverTypeEnum.CheckpointBad;
            }
            
            if (mood != 0) {
                copilot.UpdateMood(mood);
                
                // The line is tried only when CheckpointsManager allows it, and CheckpointVOPlayed
                // is reported only if the copilot accepted the line. Weight 15 lets it cut off a
                // lighter line still playing.
                if (MonoBehaviourSingleton<CheckpointsManager>.Get.CheckIfCheckpointVO()
                    && copilot.PlayReaction(vo, 15))
                {
                    MonoBehaviourSingleton<CheckpointsManager>.Get.CheckpointVOPlayed();
                }
            }
            
            if (!timerIcon)
                yield break;

            // Six toggles, an even count, leave the icon as it started. The waits alternate 0.4 s
            // and 0.2 s (blinks 5 is odd, 4 is even, and so on), 1.8 s in total.
            int blinks = 6;
            while (blinks > 0)
            {
                timerIcon.SetActive(!timerIcon.activeSelf);
                blinks--;
                
                if (blinks % 2 == 0) yield return new WaitForSeconds(.2f);
                else yield return new WaitForSeconds(.4f);
            }
        }

        protected virtual async void OnTriggerEnter(Collider other)
        {
            // Only colliders carrying a CarController count; anything else passing through is
            // ignored.
            if (!other.GetComponent<CarController>())
            {
                return;
            }
            
            // Start-line hits do nothing, so neither timer is read or reset there.
            if (!currentCheckpoint.isStartLine)
            {
                //Time
                float gapTime = currentCheckpoint.GetGapTime(
                    MonoBehaviourSingleton<CarPresetsManager>.Get.SelectedPreset.classType, 
                    MonoBehaviourSingleton<CheckpointsManager>.Get.Timer);
            
                //Add to career
                MonoBehaviourSingleton<CareerManager>.Get.AddTrackCheckpointTime(
                    currentCheckpoint, 
                    MonoBehaviourSingleton<CheckpointsManager>.Get.CheckpointTimer);
                // The checkpoint timer is stored before it is reset, so the career gets the time
                // since the previous reset.
                MonoBehaviourSingleton<CheckpointsManager>.Get.ResetCheckpointTimer();
            
                //Show time gap UI
                ScreenSingleton<GameplayWindow, VoidC>.Get.ShowTimeSplit(gapTime);
                CheckpointReached(gapTime);
            }
        }
        
        private void OnDrawGizmosSelected()
        {
            // Draws in the checkpoint's local space while the object is selected in the editor: a
            // translucent blue 15 x 7 x 2 box centred 3 up and 1 forward, and the arrow mesh 4
            // forward.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
            Gizmos.color = new Color(0, 0, 1, 0.5f);
            Gizmos.DrawCube(new Vector3(0, 3, 1), new Vector3(15, 7, 2));

            Gizmos.DrawMesh(arrow, new Vector3(0, 3, 4), Quaternion.identity, Vector3.one);
        }
    }
}
