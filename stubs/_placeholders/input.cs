// Placeholders of the input helper for types another helper owns (UnityEngine.EventSystems,
// owned by ui): empty, with Unity's base classes. Deleted at merge when the owner's types arrive.
namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour { }

    public abstract partial class BaseInputModule : UIBehaviour { }
}
