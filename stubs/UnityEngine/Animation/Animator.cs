// Stand-in for Unity's UnityEngine.Animator and the legacy Animation component: the animator
// keeps its parameters; no state machine runs and nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        /// <summary>Parameter values by id. A trigger stays set, as no transition consumes it.</summary>
        private Dictionary<int, object> parameters = new Dictionary<int, object>();

        /// <summary>A stable id for a parameter or state name (FNV-1a of its UTF-16 characters).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = 2166136261u;
                foreach (var c in name ?? "")
                {
                    hash = (hash ^ c) * 16777619u;
                }
                return (int)hash;
            }
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => parameters[id] = value;

        public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;

        public void SetTrigger(int id) => parameters[id] = true;
    }

    /// <summary>The legacy Animation component; it holds no clips here.</summary>
    public sealed partial class Animation : Behaviour
    {
        /// <summary>No clip of that name exists, so nothing plays: false, with Unity's warning.</summary>
        public bool Play(string animation)
        {
            Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!");
            return false;
        }
    }
}
