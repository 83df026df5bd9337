// Stand-in for Unity's UnityEngine.AudioSource, AudioClip, AudioListener and AudioReverbZone: they
// hold their values; no sound is made. A source plays from Play until Stop, or until its clip's
// length has passed when the clip has a length (in real time, as audio ignores timeScale).
namespace UnityEngine
{
    public partial class AudioBehaviour : Behaviour
    {
    }

    public sealed partial class AudioSource : AudioBehaviour
    {
        private float volumeValue = 1f;

        /// <summary>Time.unscaledTime when the clip started from position 0; NaN when stopped.</summary>
        private float clipStart = float.NaN;

        /// <summary>Time.unscaledTime when the last one-shot ends.</summary>
        private float oneShotsEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }

        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>From 0 to 1.</summary>
        public float volume
        {
            get => volumeValue;
            set => volumeValue = Mathf.Clamp01(value);
        }

        public bool isPlaying => ClipPlaying || Time.unscaledTime < oneShotsEnd;

        /// <summary>The playback position in the clip, in seconds.</summary>
        public float time
        {
            get => ClipPlaying ? Time.unscaledTime - clipStart : 0f;
            set
            {
                if (ClipPlaying) clipStart = Time.unscaledTime - value;
                else pendingPosition = value;
            }
        }

        /// <summary>The position that the next Play starts from.</summary>
        private float pendingPosition;

        public void Play()
        {
            clipStart = Time.unscaledTime - pendingPosition;
            pendingPosition = 0f;
        }

        /// <summary>Stops the clip and every one-shot.</summary>
        public void Stop()
        {
            clipStart = float.NaN;
            oneShotsEnd = float.NegativeInfinity;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>Plays for the clip's length beside the source's own clip.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            oneShotsEnd = Mathf.Max(oneShotsEnd, Time.unscaledTime + clip.length);
        }

        private bool ClipPlaying
        {
            get
            {
                if (float.IsNaN(clipStart)) return false;
                if (clip == null || clip.length <= 0f) return true;
                if (Time.unscaledTime - clipStart < clip.length) return true;
                clipStart = float.NaN;
                return false;
            }
        }
    }

    public sealed partial class AudioClip : Object
    {
        /// <summary>In seconds; a blank clip has none.</summary>
        internal float lengthSeconds;

        /// <summary>For the blank clips that the player gives to unset fields.</summary>
        private AudioClip()
        {
        }

        public float length => lengthSeconds;
    }

    public sealed partial class AudioListener : AudioBehaviour
    {
    }

    public sealed partial class AudioReverbZone : Behaviour
    {
    }
}
