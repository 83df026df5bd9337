// Stand-in for Unity's UnityEngine.GUIUtility: the system clipboard, kept in memory for the run.
namespace UnityEngine
{
    public partial class GUIUtility
    {
        private static string copyBuffer = "";

        /// <summary>The clipboard's text; empty, never null, when nothing was copied.</summary>
        public static string systemCopyBuffer
        {
            get => copyBuffer;
            set => copyBuffer = value ?? "";
        }
    }
}
