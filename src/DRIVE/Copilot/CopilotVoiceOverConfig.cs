/*
 * Holds one copilot's assets as an Odin-serialized ScriptableObject: a name, expression sprites
 * per mood, pools of clips keyed by mood and then by voice-over type, and subtitle text keyed by
 * clip name or name stem. GetAudioClip tries the requested mood first, then one neighbouring mood,
 * then Neutral.
 */
using System;
using System.Collections.Generic;
using DRIVE.Pacenotes.Configs;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DRIVE.Copilot
{
    [CreateAssetMenu(fileName = "CopilotVoiceOver-Config", menuName = "#DRIVE/Copilot/VoiceOver-Config")]
    public class CopilotVoiceOverConfig : SerializedScriptableObject
    {
        public string copilotName;
        
        public Dictionary<CopilotMoodEnum, List<Sprite>> copilotMoodExpressions = new Dictionary<CopilotMoodEnum, List<Sprite>>();
        
        public Dictionary<CopilotMoodEnum, Dictionary<VoiceOverTypeEnum, VoiceOverClip>> voiceOvers = new Dictionary<CopilotMoodEnum, Dictionary<VoiceOverTypeEnum, VoiceOverClip>>();
        
        public Dictionary<string, string> voiceOverSubtitles = new Dictionary<string, string>();

        public AudioClip GetAudioClip(CopilotMoodEnum mood, VoiceOverTypeEnum type)
        {
            AudioClip clip = null;

            if (voiceOvers.ContainsKey(mood) && voiceOvers[mood].ContainsKey(type))
            {
                clip = voiceOvers[mood][type].Get();
            }
            else
            {
                // Falls back one enum step: Angry and Positive try mood + 1, while Negative and
                // Excited try mood - 1. Any other mood goes straight to Neutral.
                Dictionary<VoiceOverTypeEnum, VoiceOverClip> nextMood = mood switch
                {
                    CopilotMoodEnum.Angry or CopilotMoodEnum.Positive => voiceOvers.ContainsKey(mood + 1) ? voiceOvers[mood + 1] : null,
                    CopilotMoodEnum.Negative or CopilotMoodEnum.Excited => voiceOvers.ContainsKey(mood - 1) ? voiceOvers[mood - 1] : null,
                    _ => null
                };

                if (nextMood is not null && nextMood.ContainsKey(type))
                {
                    clip = nextMood[type].Get();
                }
                else
                {
                    // Neutral is read with the indexer, so it must hold every type that is
                    // requested, or a KeyNotFoundException is thrown.
                    clip = voiceOvers[CopilotMoodEnum.Neutral][type].Get();
                }
            }

            return clip;
        }

        private void FindAllVoiceOvers()
        {
            
        }

        /// <summary>
        /// Creates the mood and type entries on demand. Adding the same clip twice gives it more
        /// weight in VoiceOverClip's random pick.
        /// </summary>
        private void AddVoiceOver(CopilotMoodEnum mood, VoiceOverTypeEnum type, AudioClip audioClip)
        {
            if (!voiceOvers.ContainsKey(mood))
            {
                voiceOvers.Add(mood, new Dictionary<VoiceOverTypeEnum, VoiceOverClip>());
            }

            if (!voiceOvers[mood].ContainsKey(type))
            {
                voiceOvers[mood].Add(type, new VoiceOverClip());
            }

            voiceOvers[mood][type].Add(audioClip);
        }

        private static CopilotMoodEnum ParseStringToMood(string moodString)
        {
            // Unrecognised names fall back to Neutral here, and to None in the helper below,
            // rather than failing.
            if (Enum.TryParse(moodString, out CopilotMoodEnum moodEnum))
                return moodEnum;
            else
                return CopilotMoodEnum.Neutral;
        }
        
        private static VoiceOverTypeEnum ParseStringToVoiceOver(string typeString)
        {
            if (Enum.TryParse(typeString, out VoiceOverTypeEnum typeEnum))
                return typeEnum;
            else
                return VoiceOverTypeEnum.None;
        }
    }
}
