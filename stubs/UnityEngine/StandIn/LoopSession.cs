// Part of the Unity stand-in: tells a stand-in that keeps state for a run of the player when
// EngineLoop.Reset has started a new run (the reset makes a new DontDestroyOnLoad scene).
namespace UnityEngine.StandIn
{
    internal sealed class LoopSession
    {
        private object seen;

        /// <summary>True on the first call and on the first call after each reset.</summary>
        public bool Changed()
        {
            var now = SceneRegistry.DontDestroyOnLoadScene;
            if (ReferenceEquals(now, seen)) return false;
            seen = now;
            return true;
        }
    }
}
