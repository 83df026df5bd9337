// Stand-in for Unity's UnityEngine.Audio mixer assets: a mixer keeps the values of its exposed
// parameters; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
        private Dictionary<string, float> exposedValues = new Dictionary<string, float>();

        /// <summary>For the blank mixers that the player gives to unset fields.</summary>
        internal AudioMixer()
        {
        }

        /// <summary>Unity answers false for a name the mixer does not expose; here every name is
        /// exposed.</summary>
        public bool SetFloat(string name, float value)
        {
            exposedValues[name] = value;
            return true;
        }

        /// <summary>The value last set for the parameter; false when none has been set.</summary>
        public bool GetFloat(string name, out float value) => exposedValues.TryGetValue(name, out value);
    }

    public partial class AudioMixerGroup : Object
    {
        /// <summary>For the blank groups that the player gives to unset fields.</summary>
        internal AudioMixerGroup()
        {
        }
    }
}
