/*
 * Plays the copilot's voice lines through an AudioSource it adds to itself, forwards mood changes
 * to CopilotVoiceOverController, mirrors the mood on a debug slider and shows a subtitle for each
 * line played. Every playback goes through Play. Play accepts a line only if it is forced, if the
 * previous line's length plus 0.25 s has passed, or if the new weight is larger in magnitude than
 * the last accepted one. A pacenote either speaks its clip, optionally chained to a second one,
 * or, when silent, only nudges the mood for driving over the called speed. Instance points to the
 * most recently awakened controller.
 */
using System.Collections;
using System.Collections.Generic;
using DRIVE.Managers;
using DRIVE.Pacenotes.Configs;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using TMPro;
using Cysharp.Threading.Tasks;
using DRIVE.Rally.Managers;

namespace DRIVE.Copilot
{
    public class CopilotController : MonoBehaviour
    {
        public static CopilotController Instance;

        [SerializeField] private CopilotVoiceOverController voiceOverController;
        [SerializeField] private AudioMixerGroup voiceOverMixerGroup;
        [SerializeField] private bool secondReactions;
        
        [SerializeField] private float copilotTemper = 1f;
        [SerializeField] private float nextSoundThreshold = .5f;
        
        [Header("Temp Debug")] 
        [SerializeField] private Slider moodSlider;
        [SerializeField] private Image moodSliderFill;
        [SerializeField] private Canvas canvas;
        
        [SerializeField] private GameObject subtitleCanvas;
        [SerializeField] private TMP_Text subtitleText;
        
        private int currentReactionWeight;
        private AudioSource copilotVoice;
        private float lastSoundTime;
        private bool speedPacenotePlayed;
        private bool hitPacenotePlayed;
        
        private void Awake()
        {
            Instance = this;

            copilotVoice = gameObject.AddComponent<AudioSource>();
            copilotVoice.outputAudioMixerGroup = voiceOverMixerGroup;

            // Replaces the serialized reference with the component on this same GameObject, so
            // that component must be present here.
            voiceOverController = GetComponent<CopilotVoiceOverController>();
        }

        public void ToggleSubtitles(bool active)
        {
            subtitleCanvas.SetActive(active);
        }
        
        /// <summary>
        /// Above 0 the fill goes from gray to green by the mood value. At or below 0 it goes from
        /// red to gray by mood + 1, so -1 is red, -0.5 is halfway and 0 is gray.
        /// </summary>
        public void UpdateMood(float eventImpact)
        {
            voiceOverController.UpdateMood(eventImpact, copilotTemper);
            moodSlider.value = voiceOverController.MoodRawValue;
            moodSliderFill.color = voiceOverController.MoodRawValue > 0 
                ? Color.Lerp(Color.gray, Color.green, voiceOverController.MoodRawValue) 
                : Color.Lerp(Color.red, Color.gray, voiceOverController.MoodRawValue + 1);
        }
        
        public bool PlayReaction(VoiceOverTypeEnum type, int weight, CopilotMoodEnum targetMood = CopilotMoodEnum.Neutral)
        {
            var reactionClip = voiceOverController.GetAudioClip(type, targetMood);
            bool played = Play(reactionClip, weight);
            return played;
        }

        public void PlayPacenote(List<PacenoteTypeDefinition> pacenoteTypeDefinition, bool withSound = true)
        {
            // Only the first definition picks the line, so the list must not be empty.
            var type = pacenoteTypeDefinition[0].pacenoteType;

            // Silent pacenotes play no line. They raise the mood when the car is above a set speed
            // for the called limit; for example, a Speed80 note passed at over 100 adds 0.04 times
            // the temper. Speed40, Speed60 and any other type change nothing.
            if (!withSound)
            {
                float currentSpeed = GameplayManager.Get.CurrentCarController.CurrentSpeed;
                switch (type)
                {
                    case PacenoteTypeDefinition.PacenoteEnum.Speed40:
                    case PacenoteTypeDefinition.PacenoteEnum.Speed60:
                    default:
                        break;
                    case PacenoteTypeDefinition.PacenoteEnum.Speed30:
                        if (currentSpeed > 60)
                            UpdateMood(0.01f);
                        break;
                    case PacenoteTypeDefinition.PacenoteEnum.Speed50:
                        if (currentSpeed > 80)
                            UpdateMood(0.02f);
                        break;
                    case PacenoteTypeDefinition.PacenoteEnum.Speed80:
                        if (currentSpeed > 100)
                            UpdateMood(0.04f);
                        break;
                    case PacenoteTypeDefinition.PacenoteEnum.Speed100:
                        if (currentSpeed > 120)
                        {
                            UpdateMood(0.06f);
                            // The excited high-speed line needs a speed over 150, a positive mood
                            // and a 40% roll. Once a play is accepted the flag stays true, so this
                            // line is offered at most once per controller.
                            if (!speedPacenotePlayed && currentSpeed > 150 && voiceOverController.MoodRawValue > 0 && Random.value > 0.6f)
                                speedPacenotePlayed = PlayReaction(VoiceOverTypeEnum.HighSpeedSection, 15, CopilotMoodEnum.Excited);
                        }
                        
                        break;
                }
                return;
            }
            
            var clip = voiceOverController.GetAudioClip(type);
            // A null clip makes Play return false, which skips the chain below, so clip.length is
            // only read for a real clip.
            var played = Play(clip, pacenoteTypeDefinition[0].weight);
            // The second definition is chained only when the first line was accepted. Its delay
            // is the length of the first line played.
            if (secondReactions && played && pacenoteTypeDefinition.Count > 1)
            {
                var type2 = pacenoteTypeDefinition[1].pacenoteType;
                PlayDelayed(voiceOverController.GetAudioClip(type2), pacenoteTypeDefinition[1].weight,
                    clip.length);
            }
        }
        
        public void ToggleUI(bool active)
        {
            canvas.gameObject.SetActive(active);
        }
        
        private bool Play(AudioClip reactionClip, int weight, bool forced = false)
        {
            if (reactionClip == null) return false;
            
            if (forced || Time.time - lastSoundTime > nextSoundThreshold || Mathf.Abs(currentReactionWeight) < Mathf.Abs(weight))
            {
                // Stopping first clears earlier one-shots, so two lines never overlap on this
                // source.
                copilotVoice.Stop();
                copilotVoice.PlayOneShot(reactionClip);

                // Subtitles are looked up by the full clip name, then by the name up to its last
                // underscore, so takes such as X_1 and X_2 can share one entry. Clip names must
                // contain an underscore, or LastIndexOf gives -1 and Substring throws.
                var subtitleKey = reactionClip.name.Substring(0, reactionClip.name.LastIndexOf("_"));
                
                if (voiceOverController.GetCurrentCopilot().voiceOverSubtitles.ContainsKey(reactionClip.name))
                {
                    var subtitle = voiceOverController.GetCurrentCopilot().voiceOverSubtitles[reactionClip.name];
                    StopCoroutine("ShowSubtitle"); 
                    StartCoroutine(ShowSubtitle(subtitle));
                }
                else if (voiceOverController.GetCurrentCopilot().voiceOverSubtitles.ContainsKey(subtitleKey))
                {
                    var subtitle = voiceOverController.GetCurrentCopilot().voiceOverSubtitles[subtitleKey];
                    StopCoroutine("ShowSubtitle"); 
                    StartCoroutine(ShowSubtitle(subtitle));
                } else
                {
                    Debug.LogError($"Couldn't find subtitle for: {reactionClip.name}");
                }
                    
                lastSoundTime = Time.time;
                currentReactionWeight = weight;
                // Sets the quiet gap to this clip's duration plus 0.25 s, so an unforced lighter
                // line waits for it to finish.
                nextSoundThreshold = reactionClip.length + .25f;
                return true;
            }

            return false;
        }
        
        private async void PlayDelayed(AudioClip reactionClip, int weight, float firstDelay)
        {
            // The Into line is fetched in Neutral mood at call time, before either wait. For a 1.5
            // s first line the first wait is RoundToInt(2.2 * 1000) = 2200 ms.
            var intoClip = voiceOverController.GetAudioClip(VoiceOverTypeEnum.Into, CopilotMoodEnum.Neutral);
            // Waits for the first line's length plus 0.7 s before playing Into, then waits for
            // Into's length plus 0.7 s before playing the reaction. Both plays are forced, so
            // they cut off whatever is sounding.
            await UniTask.Delay(Mathf.RoundToInt((firstDelay + .7f) * 1000));
            Play(intoClip, 0, true);
            
            await UniTask.Delay(Mathf.RoundToInt((intoClip.length + .7f) * 1000));
            Play(reactionClip, weight, true);
        }
        
        private IEnumerator HideSubtitles(float delay)
        {
            yield return new WaitForSeconds(delay);
            subtitleText.text = "";
        }
        
        public IEnumerator ShowSubtitle(string text, float delay = 0.5f)
        {
            // The default 0.5 s delay shows the text just after the line starts rather than with
            // it.
            yield return new WaitForSeconds(delay);;
            // Cancels a clear still pending from an earlier subtitle so the new text gets its full
            // 3 s. This works because HideSubtitles is started by name.
            StopCoroutine("HideSubtitles");
            subtitleText.text = text;
            StartCoroutine("HideSubtitles", 3f);
        }
    }
}
