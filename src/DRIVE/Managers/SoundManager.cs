/*
 * A scene singleton holding six public audio mixer group references, for master, music, effects,
 * voice-overs, car and car wind audio.
 */
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.Audio;

namespace DRIVE.Managers
{
    public class SoundManager : MonoBehaviourSingleton<SoundManager>
    {
        public AudioMixerGroup masterMixer;
        public AudioMixerGroup musicMixer;
        public AudioMixerGroup sfxMixer;
        public AudioMixerGroup voiceOversMixer;
        public AudioMixerGroup carMixer;
        public AudioMixerGroup carWindMixer;
    }
}
