// Stand-in for the Scriptable Render Pipeline's volume framework (UnityEngine.Rendering): volumes,
// profiles, their components and parameters hold the values set on them; no effect is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public partial class Volume : MonoBehaviour
    {
        /// <summary>The profile asset that the scene sets.</summary>
        [SerializeField] private VolumeProfile sharedProfile;

        private VolumeProfile profileInstance;

        public float weight = 1f;

        /// <summary>
        /// This volume's own profile: made on first access as a copy of the shared profile's
        /// components (an empty profile when none is set), as Unity does.
        /// </summary>
        public VolumeProfile profile
        {
            get
            {
                if (profileInstance == null)
                {
                    profileInstance = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (sharedProfile != null)
                    {
                        profileInstance.name = sharedProfile.name;
                        foreach (var component in sharedProfile.components)
                        {
                            profileInstance.components.Add(Object.Instantiate(component));
                        }
                    }
                }
                return profileInstance;
            }
            set => profileInstance = value;
        }
    }

    public partial class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>Adds a new component of the type; an error if the profile has one already.</summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (TryGet<T>(out _))
            {
                throw new InvalidOperationException("Component already exists in the volume");
            }
            var component = ScriptableObject.CreateInstance<T>();
            component.name = typeof(T).Name;
            if (overrides)
            {
                foreach (var parameter in component.Parameters()) parameter.overrideState = true;
            }
            components.Add(component);
            return component;
        }

        /// <summary>The profile's component of exactly this type, if it has one.</summary>
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components)
            {
                if (c != null && c.GetType() == typeof(T))
                {
                    component = (T)c;
                    return true;
                }
            }
            component = null;
            return false;
        }
    }

    public partial class VolumeComponent : ScriptableObject
    {
        public bool active = true;

        /// <summary>The component's parameter fields.</summary>
        internal IEnumerable<VolumeParameter> Parameters()
        {
            foreach (var field in GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                if (field.GetValue(this) is VolumeParameter parameter) yield return parameter;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class VolumeComponentMenu : Attribute
    {
        public readonly string menu;

        public VolumeComponentMenu(string menu) => this.menu = menu;
    }

    public abstract partial class VolumeParameter
    {
        [SerializeField] protected bool m_OverrideState;

        /// <summary>Whether the component's value overrides the ones under it.</summary>
        public virtual bool overrideState
        {
            get => m_OverrideState;
            set => m_OverrideState = value;
        }
    }

    [Serializable]
    public partial class VolumeParameter<T> : VolumeParameter
    {
        [SerializeField] protected T m_Value;

        protected VolumeParameter(T value, bool overrideState = false)
        {
            m_Value = value;
            this.overrideState = overrideState;
        }

        public virtual T value
        {
            get => m_Value;
            set => m_Value = value;
        }

        /// <summary>Sets the value and turns the override on.</summary>
        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }
    }

    [Serializable]
    public partial class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    /// <summary>Values below min are raised to it.</summary>
    [Serializable]
    public partial class MinFloatParameter : FloatParameter
    {
        public float min;

        public MinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState) => this.min = min;

        public override float value
        {
            get => m_Value;
            set => m_Value = Mathf.Max(value, min);
        }
    }

    /// <summary>Values are kept between min and max.</summary>
    [Serializable]
    public partial class ClampedFloatParameter : FloatParameter
    {
        public float min;
        public float max;

        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
        }

        public override float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp(value, min, max);
        }
    }

    [Serializable]
    public partial class IntParameter : VolumeParameter<int>
    {
        public IntParameter(int value, bool overrideState = false) : base(value, overrideState) { }
    }

    /// <summary>Values are kept between min and max.</summary>
    [Serializable]
    public partial class ClampedIntParameter : IntParameter
    {
        public int min;
        public int max;

        public ClampedIntParameter(int value, int min, int max, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
        }

        public override int value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp(value, min, max);
        }
    }

    [Serializable]
    public partial class BoolParameter : VolumeParameter<bool>
    {
        public BoolParameter(bool value, bool overrideState = false) : base(value, overrideState) { }
    }
}
