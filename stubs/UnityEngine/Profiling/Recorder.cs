// Stand-in for Unity's UnityEngine.Profiling.Recorder: there is no profiler here, so no sampler
// exists and every recorder is invalid.
namespace UnityEngine.Profiling
{
    public sealed partial class Recorder
    {
        private Recorder()
        {
        }

        public bool isValid => false;

        public static Recorder Get(string samplerName) => new Recorder();
    }
}
