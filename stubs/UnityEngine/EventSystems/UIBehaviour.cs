// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of the UI components, with
// the messages they override and IsActive.
namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }

        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        /// <summary>True while the component is enabled and its object active in the
        /// hierarchy.</summary>
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
