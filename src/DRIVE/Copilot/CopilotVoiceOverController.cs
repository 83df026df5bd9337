/*
 * Chooses the active copilot config, keeps a mood value clamped to [-1, 1], and turns that value
 * into a mood category whenever a clip is requested. Pacenote types are mapped to voice-over types
 * before the config lookup. CopilotController drives the mood changes and asks for clips here.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.Pacenotes.Configs;
using UnityEngine;

namespace DRIVE.Copilot
{
    public class CopilotVoiceOverController : MonoBehaviour
    {
        [SerializeField] private string copilotType;
        [SerializeField] private bool forcedCopilot;
        [SerializeField] private List<CopilotVoiceOverConfig> copilots = new List<CopilotVoiceOverConfig>();
        [SerializeField] private CopilotVoiceOverConfig biomeCopilotVoiceOverConfig;

        public float MoodRawValue { get; private set; }
        
        private IEnumerable<string> GetPilotNames => copilots?.Select(v => v.copilotName);
        
        /// <summary>
        /// A forced copilot uses the biome config. Otherwise it takes the config whose name matches
        /// copilotType, or else the first in the list, which must then not be empty.
        /// </summary>
        public CopilotVoiceOverConfig GetCurrentCopilot() =>
            forcedCopilot ?
                biomeCopilotVoiceOverConfig :
                copilots.FirstOrDefault(c => c.copilotName == copilotType) ?? copilots[0];
        
        public AudioClip GetAudioClip(VoiceOverTypeEnum type, CopilotMoodEnum forcedMood = CopilotMoodEnum.Neutral)
        {
            return GetCurrentCopilot()
                .GetAudioClip(forcedMood == 0 ? 
                    GetMoodEnum() : forcedMood, type);
        }

        public AudioClip GetAudioClip(PacenoteTypeDefinition.PacenoteEnum pacenoteEnum)
        {
            // Pacenote kinds with no case here, such as the speed notes, return null, which Play
            // treats as nothing to play.
            return pacenoteEnum switch
            {
                PacenoteTypeDefinition.PacenoteEnum.Dip => GetAudioClip(VoiceOverTypeEnum.Dip),
                PacenoteTypeDefinition.PacenoteEnum.Into => GetAudioClip(VoiceOverTypeEnum.Into),
                PacenoteTypeDefinition.PacenoteEnum.Jump => GetAudioClip(VoiceOverTypeEnum.Jump),
                PacenoteTypeDefinition.PacenoteEnum.Left1 => GetAudioClip(VoiceOverTypeEnum.Left1),
                PacenoteTypeDefinition.PacenoteEnum.Left2 => GetAudioClip(VoiceOverTypeEnum.Left2),
                PacenoteTypeDefinition.PacenoteEnum.Left3 => GetAudioClip(VoiceOverTypeEnum.Left3),
                PacenoteTypeDefinition.PacenoteEnum.LeftHp => GetAudioClip(VoiceOverTypeEnum.LeftHairpin),
                PacenoteTypeDefinition.PacenoteEnum.LeftSqr => GetAudioClip(VoiceOverTypeEnum.LeftSquare),
                PacenoteTypeDefinition.PacenoteEnum.Right1 => GetAudioClip(VoiceOverTypeEnum.Right1),
                PacenoteTypeDefinition.PacenoteEnum.Right2 => GetAudioClip(VoiceOverTypeEnum.Right2),
                PacenoteTypeDefinition.PacenoteEnum.Right3 => GetAudioClip(VoiceOverTypeEnum.Right3),
                PacenoteTypeDefinition.PacenoteEnum.RightHp => GetAudioClip(VoiceOverTypeEnum.RightHairpin),
                PacenoteTypeDefinition.PacenoteEnum.RightSqr => GetAudioClip(VoiceOverTypeEnum.RightSquare),
                PacenoteTypeDefinition.PacenoteEnum.Opens or PacenoteTypeDefinition.PacenoteEnum.Wide => GetAudioClip(VoiceOverTypeEnum.HighSpeedSection),
                PacenoteTypeDefinition.PacenoteEnum.Narrow or PacenoteTypeDefinition.PacenoteEnum.Tightens => GetAudioClip(VoiceOverTypeEnum.PrecisionSection),
                _ => null
            };
        }
        
        public void UpdateMood(float eventImpact, float copilotTemper)
        {
            // Example: mood 0.95 with impact 0.1 and temper 1 reaches 1.05 and is clamped to 1, so
            // repeated praise saturates.
            MoodRawValue += eventImpact * copilotTemper;
            MoodRawValue = Mathf.Clamp(MoodRawValue, -1, 1);
        }
        
        public void NextCopilot(int index)
        {
            // Wraps by jumping to the other end rather than by modulo. With three copilots, +1
            // from index 2 gives 0 and -1 from index 0 gives 2, but +5 from index 1 also gives 0.
            var nextIndex = copilots.IndexOf(GetCurrentCopilot()) + index;
            if (nextIndex >= copilots.Count)
                nextIndex = 0;
            else if (nextIndex < 0)
                nextIndex = copilots.Count - 1;
            
            copilotType = copilots[nextIndex].copilotName;
        }
        
        private CopilotMoodEnum GetMoodEnum()
        {
            // Above 0.2 up to 0.4 is a coin flip between Positive and Neutral, up to 0.8 is
            // Positive, up to 0.9 is a flip between Excited and Positive, and above that is
            // Excited. Below zero, under -0.9 is Angry, under -0.8 is a flip between Angry and
            // Negative, under -0.4 is Negative, and under -0.2 is a flip between Negative and
            // Neutral. From -0.2 to 0.2 is Neutral. For example, 0.85 gives Excited half the time.
            if (MoodRawValue > 0.2f)
            {
                return MoodRawValue switch
                {
                    <= 0.4f => Random.value < .5f ? CopilotMoodEnum.Positive : CopilotMoodEnum.Neutral,
                    <= 0.8f => CopilotMoodEnum.Positive,
                    <= 0.9f => Random.value < .5f ? CopilotMoodEnum.Excited : CopilotMoodEnum.Positive,
                    _ => CopilotMoodEnum.Excited
                };
            }
            
            if (MoodRawValue < -0.4f)
            {
                return MoodRawValue switch
                {
                    < -0.9f => CopilotMoodEnum.Angry,
                    < -0.8f => Random.value < .5f ? CopilotMoodEnum.Angry : CopilotMoodEnum.Negative,
                    _ => CopilotMoodEnum.Negative,
                };
            }
            
            if (MoodRawValue < -0.2f)
            {
                return Random.value < .5f ? CopilotMoodEnum.Negative : CopilotMoodEnum.Neutral;
            }
            
            return CopilotMoodEnum.Neutral;
        }
    }
}
