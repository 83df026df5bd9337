// Stand-in for SoldaTec's Realistic Engine Sound asset (SoldaTec.RealisticEngineSound): holds the
// engine state and mixer groups set on it; it plays no sound.
using UnityEngine;
using UnityEngine.Audio;

namespace SoldaTec
{
    public partial class RealisticEngineSound : MonoBehaviour
    {
        public AudioMixerGroup audioMixer;
        public AudioMixerGroup windMixer;
        public float engineCurrentRPM;
        public float maxRPMLimit = 7000f;
        public float carCurrentSpeed;
        public float engineLoad = 1f;
        public bool gasPedalPressing;
        public bool isReversing;
        public bool isShifting;
    }
}
