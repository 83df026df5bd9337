// Stand-in for Unity's UnityEngine.Canvas and RenderMode: holds how and in which order the UI
// under it would be drawn; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2,
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

        public Camera worldCamera { get; set; }

        public float planeDistance { get; set; } = 100f;

        public int sortingOrder { get; set; }

        /// <summary>Brings every canvas's layout up to date; there is no layout to update here.</summary>
        public static void ForceUpdateCanvases() { }
    }
}
