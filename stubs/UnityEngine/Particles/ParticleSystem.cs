// Stand-in for Unity's UnityEngine.ParticleSystem: holds its values and whether it plays; no
// particle is simulated, so it is alive exactly while it plays.
namespace UnityEngine
{
    public sealed partial class ParticleSystem : Component
    {
        private bool playing;
        private float startSpeedValue = 5f;
        private float startSizeValue = 1f;
        private Color startColorValue = Color.white;
        private float rateOverDistanceMultiplierValue = 1f;

        public bool isPlaying => playing;

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        /// <summary>Unity's older name for main.startSpeed.</summary>
        public float startSpeed
        {
            get => startSpeedValue;
            set => startSpeedValue = value;
        }

        public void Play() => playing = true;

        public void Stop() => playing = false;

        public bool IsAlive() => playing;

        /// <summary>A view of the system's main settings; setting through it changes the system.</summary>
        public partial struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public MinMaxCurve startSize
            {
                get => system.startSizeValue;
                set => system.startSizeValue = value.constant;
            }

            public MinMaxGradient startColor
            {
                get => system.startColorValue;
                set => system.startColorValue = value.color;
            }
        }

        /// <summary>A view of the system's emission settings.</summary>
        public partial struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) => this.system = system;

            public float rateOverDistanceMultiplier
            {
                get => system.rateOverDistanceMultiplierValue;
                set => system.rateOverDistanceMultiplierValue = value;
            }
        }

        /// <summary>A constant value (Unity's curve modes are not used).</summary>
        public partial struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) => this.constant = constant;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A single colour (Unity's gradient modes are not used).</summary>
        public partial struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color) => this.color = color;

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
