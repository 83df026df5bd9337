// Stand-in for UltimateReplay's UltimateReplay.ReplayObject: marks an object whose transform is
// recorded and played back, under a replay identity that keys its frames in a replay.
using System.Text;
using UnityEngine;

namespace UltimateReplay
{
    public partial class ReplayObject : MonoBehaviour
    {
        [SerializeField] private uint replayIdentity;

        /// <summary>
        /// The identity that keys this object's frames. An object that has none yet takes one
        /// made from its path in the hierarchy, so the same object in a later run reads the
        /// frames it recorded before.
        /// </summary>
        internal uint ReplayIdentity
        {
            get
            {
                if (replayIdentity == 0) replayIdentity = IdentityFromPath(transform);
                return replayIdentity;
            }
        }

        /// <summary>Collects the components to record; the stand-in records the transform
        /// only, which is always there.</summary>
        public void RebuildComponentList() { }

        /// <summary>Gives the target the identity of the source, so that frames recorded for the
        /// source play back on the target.</summary>
        public static void CloneReplayObjectIdentity(ReplayObject source, ReplayObject target)
        {
            target.replayIdentity = source.ReplayIdentity;
        }

        private static uint IdentityFromPath(Transform transform)
        {
            var path = new StringBuilder();
            for (var t = transform; t != null; t = t.parent) path.Insert(0, "/" + t.name);
            // FNV-1a over the path's characters; 0 means "no identity", so it is never given.
            var hash = 2166136261u;
            foreach (var c in path.ToString())
            {
                hash ^= c;
                hash *= 16777619u;
            }
            return hash == 0 ? 1u : hash;
        }
    }
}
