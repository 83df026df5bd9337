/*
 * Burst-compiled single-threaded job that scans a flag array and appends the index of every true
 * flag to a list in ascending order; e.g. flags [false, true, false, true] add 1 and 3.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;

[BurstCompile]
public struct CullingJob : IJob
{
    [ReadOnly] public NativeArray<bool> ObjectChangeStatus;
    public NativeList<int> ObjectToChange;

    public CullingJob(NativeArray<bool> objectChangeStatus, NativeList<int> objectToChange)
    {
        ObjectChangeStatus = objectChangeStatus;
        ObjectToChange = objectToChange;
    }

    public void Execute()
    {
        var index = 0;
        var j = 0;
        var iArrayLength = ObjectChangeStatus.Length;
        for (; index < iArrayLength; index++)
        {
            if (!ObjectChangeStatus[index])
            {
                continue;
            }

            // Appends without clearing, so the caller must empty ObjectToChange before scheduling
            // or earlier indices remain.
            ObjectToChange.Add(index);
            j++;
        }
    }
}
