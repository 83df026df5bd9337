/*
 * Holds the alternative takes of one line and picks one at random, skipping the take returned last
 * time unless it is the only one. The last pick is not saved with the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRIVE.Copilot
{
    [Serializable]
    public class VoiceOverClip
    {
        public List<AudioClip> audioClips;
        
        [NonSerialized] private AudioClip lastPlayed;

        public VoiceOverClip()
        {
            audioClips = new List<AudioClip>();
            lastPlayed = null;
        }
        
        public void Add(AudioClip audioClip)
        {
            audioClips.Add(audioClip);
        }

        public AudioClip Get()
        {
            var clips = audioClips.Where(c => c != lastPlayed).ToList();
            // The list must hold at least one clip; with none, Range(0, 0) returns 0 and indexing
            // throws.
            if (clips.Count == 0)
                clips = audioClips;
            
            var index = UnityEngine.Random.Range(0, clips.Count);
            var clip = clips[index];
            lastPlayed = clip;
            return clip;
        }
    }
}
