// Stand-in for Unity's UnityEngine.EventSystems.BaseInputModule: the base of the input modules
// (such as Rewired's); the event system on the same object calls Process each frame.
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract partial class BaseInputModule : UIBehaviour
    {
        /// <summary>Reads input and sends events; the module that derives from this one does
        /// the work.</summary>
        public virtual void Process() { }
    }
}
