// Stand-in for Unity's UnityEngine.RenderSettings: holds the scene's render values.
namespace UnityEngine
{
    public sealed partial class RenderSettings : Object
    {
        private RenderSettings()
        {
        }

        public static bool fog { get; set; }

        /// <summary>The scene's sun; none unless one is set.</summary>
        public static Light sun { get; set; }
    }
}
