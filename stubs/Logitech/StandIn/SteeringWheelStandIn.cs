// Part of the Logitech SDK stand-in, for tests: no steering wheel is connected here. A test may
// connect one; until the loop resets (EngineLoop.Reset), it is the wheel at index 0 and holds the
// effects the game plays on it, each as last played (null once stopped or never played).
using UnityEngine.StandIn;

namespace Logitech.StandIn
{
    public static class SteeringWheelStandIn
    {
        /// <summary>A connected wheel and its effects.</summary>
        public sealed class Connected
        {
            /// <summary>The centring spring: offset, saturation and coefficient, in percent.</summary>
            public (int offset, int saturation, int coefficient)? Spring { get; internal set; }

            /// <summary>The dirt road shake's magnitude, in percent.</summary>
            public int? DirtRoad { get; internal set; }

            /// <summary>The slippery road effect's magnitude, in percent.</summary>
            public int? SlipperyRoad { get; internal set; }

            /// <summary>The last frontal collision force's magnitude, in percent.</summary>
            public int? FrontalCollision { get; internal set; }

            /// <summary>The rev LEDs: the engine's rpm, where the first LED lights and the red line.</summary>
            public (float rpm, float firstLed, float redLine)? Leds { get; internal set; }
        }

        private static readonly LoopSession session = new LoopSession();
        private static Connected wheel;

        /// <summary>The wheel connected in this run of the loop, or null.</summary>
        public static Connected Current
        {
            get
            {
                if (session.Changed()) wheel = null;
                return wheel;
            }
        }

        /// <summary>Connects a wheel, from now until the loop resets.</summary>
        public static Connected Connect()
        {
            var _ = Current;
            return wheel ??= new Connected();
        }
    }
}
