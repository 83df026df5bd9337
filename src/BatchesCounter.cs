/*
 * On enable, looks up profiler Recorders for four shader-apply sampler names and keeps the valid
 * ones in an array indexed like the names.
 */
using UnityEngine;
using UnityEngine.Profiling;

public class BatchesCounter : MonoBehaviour
{
    Recorder[] srpBatchesRecorders;
    long lastBatches;

    void OnEnable()
    {
        var names = new string[]
        {
            "SRPBRender.ApplyShader",
            "SRPBShadow.ApplyShader",
            "StdRender.ApplyShader",
            "StdShadow.ApplyShader"
        };

        srpBatchesRecorders = new Recorder[names.Length];
        for(int i = 0; i < names.Length; i++)
        {
            Recorder r = Recorder.Get(names[i]);
            // A name that yields an invalid Recorder leaves its slot null, so later readers must
            // allow for nulls.
            if (r.isValid)
                srpBatchesRecorders[i] = r;
        }
    }

    void LateUpdate()
    {
    }
}
