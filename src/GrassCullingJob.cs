/*
 * Burst-compiled parallel job that decides each object's visibility from its distance to the car.
 * It records in ObjectChange whether that visibility flipped since the last run, so callers need
 * touch only the objects whose state changed.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

[BurstCompile]
public struct GrassCullingJob : IJobParallelFor
{
    public NativeArray<float3> ObjectPositions;
    public NativeArray<bool> ObjectStatus;
    public NativeArray<bool> ObjectChange;
    public float3 CarPosition;
    public float MaxDistance;

    public GrassCullingJob(NativeArray<float3> objectPositions, NativeArray<bool> objectStatus,
        NativeArray<bool> objectChange, float3 carPosition, float maxDistance)
    {
        ObjectPositions = objectPositions;
        ObjectStatus = objectStatus;
        ObjectChange = objectChange;
        CarPosition = carPosition;
        MaxDistance = maxDistance;
    }

    public void Execute(int index)
    {
        // The bound is inclusive: with MaxDistance 100, an object exactly 100 units away counts as
        // visible.
        var status = math.distance(ObjectPositions[index], CarPosition) <= MaxDistance;

        // ObjectStatus persists between runs and is updated in place, while ObjectChange is
        // rewritten for every index on each run.
        if (ObjectStatus[index] != status)
        {
            ObjectStatus[index] = status;
            ObjectChange[index] = true;
            return;
        }

        ObjectChange[index] = false;
    }
}
