// Stand-in for Unity's UnityEngine.CanvasGroup: holds the alpha and flags of a UI subtree; a
// group that turns interactable off makes the Selectables under it not interactable.
namespace UnityEngine
{
    public sealed partial class CanvasGroup : Behaviour
    {
        private float groupAlpha = 1f;

        /// <summary>Kept between 0 and 1.</summary>
        public float alpha
        {
            get => groupAlpha;
            set => groupAlpha = Mathf.Clamp01(value);
        }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }
}
