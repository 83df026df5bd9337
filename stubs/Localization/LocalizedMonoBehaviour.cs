// Stand-in for Unity Localization's LocalizedMonoBehaviour (UnityEngine.Localization.Components):
// the base of components that show localized values. Plain.
namespace UnityEngine.Localization.Components
{
    public abstract partial class LocalizedMonoBehaviour : MonoBehaviour { }
}
