// Stand-in for Rewired's Unity UI input module (Rewired.Integration.UnityUI): holds the values
// set on it (the submit action's name, the navigation repeat delay); it drives no UI here.
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public abstract partial class RewiredPointerInputModule : BaseInputModule
    {
    }

    public partial class RewiredStandaloneInputModule : RewiredPointerInputModule
    {
        /// <summary>Seconds a held direction waits before it repeats.</summary>
        public float repeatDelay { get; set; } = 0.5f;

        /// <summary>The name of the action that submits.</summary>
        public string submitButton { get; set; } = "Submit";
    }
}
