/*
 * Culls grass objects across frames using two jobs. Awake collects the grass transforms, snapshots
 * their positions into persistent native arrays and hides them all, matching the all-false initial
 * status. One frame's Update schedules GrassCullingJob, and LateUpdate completes it and schedules
 * CullingJob to list the changed indices. The next frame's Update completes that job, applies
 * SetActive to just those objects and returns without scheduling, so distances are re-evaluated
 * every other frame. OnDestroy completes any pending job before disposing the arrays.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.Rally.Car;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

public class GrassCullingManager : MonoBehaviour
{
    [SerializeField] private List<Transform> containers;
    [SerializeField] private List<Transform> grasses;
    [SerializeField] private Vector3 carPosition;
    [SerializeField] private CarController car;
    [SerializeField] private float maxDistance = 100f;
    
    private GrassCullingJob job;
    private CullingJob changeJob;
    private JobHandle jobHandle;
    private NativeArray<float3> grassObjectPosArray;
    private NativeArray<bool> grassObjectStatus;
    private NativeArray<bool> grassObjectChange;
    private NativeList<int> grassObjectToChange;
    private bool canCheck;
    private bool canUpdate;

    private void Awake()
    {
        foreach (var container in containers)
        {
            grasses.AddRange(container.Cast<Transform>());
        }
        
        // Positions are read only here, so grass moved after Awake is still culled by its starting
        // position.
        grassObjectPosArray = new NativeArray<float3>(grasses.Count, Allocator.Persistent, NativeArrayOptions.ClearMemory);
        grassObjectStatus = new NativeArray<bool>(grasses.Count, Allocator.Persistent, NativeArrayOptions.ClearMemory);
        grassObjectChange = new NativeArray<bool>(grasses.Count, Allocator.Persistent, NativeArrayOptions.ClearMemory);
        grassObjectToChange = new NativeList<int>(Allocator.Persistent);
        for (var i = 0; i < grasses.Count; i++)
        {
            grassObjectPosArray[i] = grasses[i].position;
            grassObjectStatus[i] = false;
            grassObjectChange[i] = false;
        }
        foreach (var plant in grasses)
        {
            plant.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (!car)
        {
            // When no car is found, the job still runs using the last stored carPosition.
            car = FindObjectOfType<CarController>();
        }
        
        if (canUpdate)
        {
            // Complete must run before grassObjectToChange or grassObjectStatus is read on the
            // main thread.
            jobHandle.Complete();
            foreach (var i in grassObjectToChange)
            {
                grasses[i].gameObject.SetActive(grassObjectStatus[i]);
            }
            canUpdate = false;
            return;
        }

        if (car)
        {
            carPosition = car.transform.position;
        }

        job = new GrassCullingJob(grassObjectPosArray, grassObjectStatus, grassObjectChange, carPosition, maxDistance);
        // Work is handed out in batches of 64 indices.
        jobHandle = job.Schedule(grasses.Count, 64);
        canCheck = true;
    }
    

    private void LateUpdate()
    {
        if (!canCheck)
        {
            return;
        }
        jobHandle.Complete();
        // NativeArray is a struct handle, so these assignments refer to the same native buffers
        // the fields already held.
        grassObjectStatus = job.ObjectStatus;
        grassObjectChange = job.ObjectChange;
        // Cleared here because CullingJob only appends.
        grassObjectToChange.Clear();
        
        changeJob = new CullingJob(grassObjectChange, grassObjectToChange);
        jobHandle = changeJob.Schedule();
        // Sends the scheduled job to the workers now rather than waiting for the next Complete.
        JobHandle.ScheduleBatchedJobs();
        canUpdate = true;
        canCheck = false;
    }

    private void OnDestroy()
    {
        // Disposing native containers that a job is still using throws, so any pending job is
        // completed first.
        jobHandle.Complete();
        grassObjectPosArray.Dispose();
        grassObjectStatus.Dispose();
        grassObjectChange.Dispose();
        grassObjectToChange.Dispose();
    }
}
