// Stand-in for the render pipeline's UnityEngine.Rendering.RenderPipelineManager and
// ScriptableRenderContext: no camera renders here, so beginCameraRendering is never raised.
using System;

namespace UnityEngine.Rendering
{
    public partial struct ScriptableRenderContext
    {
    }

    public static partial class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;
    }
}
