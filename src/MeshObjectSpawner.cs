/*
 * Spawns spawnAmount GeNa placements at random points within radius of this object. It optionally
 * sets the spawner's rotation to this object's yaw before each spawn.
 */
using UnityEngine;
using GeNa.Core;

public class MeshObjectSpawner : MonoBehaviour
{
    public GeNaSpawner spawner;
    public float radius = 20f;
    public int spawnAmount = 3;
    public Color gizmosColor = Color.red;
    public bool updateRotation;

    public void SpawnIt()
    {
        spawner.Load();

        for (int i = 0; i < spawnAmount; i++)
        {
            // insideUnitSphere includes vertical offsets, so points may lie above or below this
            // object.
            Vector3 spawnPosition = transform.position + Random.insideUnitSphere * radius;
            if (updateRotation)
            {
                // The same yaw is passed as both ends of the range and as the value, which pins
                // the rotation to this object's heading.
                spawner.UpdateRotation(Constants.RotationAlgorithm.None, new Vector2(transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.y), transform.rotation.eulerAngles.y);
            }
            spawner.Spawn(spawnPosition);
        }
    }
}
