/*
 * Plays the wall hit clip from SfxManager on the front audio source at the given volume, at most
 * once per threshold seconds. Calls inside that window are dropped, not queued.
 */
using UnityEngine;

namespace DRIVE.Car
{
    public class SoundController : MonoBehaviour
    {
        [SerializeField] private float threshold = 0.5f;

        public AudioSource audioSourceFront;
        public AudioSource audioSourceBack;
        public AudioSource audioSourceLeft;
        public AudioSource audioSourceRight;

        private float lastSound;

        public void HitSound(float volume)
        {
            var timeDelta = Time.time - lastSound;
            if (timeDelta > threshold)
            {
                audioSourceFront.PlayOneShot(SfxManager.Instance.GetSfxSound(SfxType.Wall), volume);
                lastSound = Time.time;
            }
            
        }

    }
}
