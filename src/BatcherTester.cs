/*
 * On Start, instantiates count copies of prefab, all at the world origin with no rotation, so they
 * overlap.
 */
using UnityEngine;

public class BatcherTester : MonoBehaviour
{
    public GameObject prefab;
    public int count = 1000;

    void Start()
    {
        for (int i = 0; i < count; i++)
        {
            Instantiate(prefab, Vector3.zero, Quaternion.identity);
        }
    }
}
