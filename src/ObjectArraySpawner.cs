/*
 * Serializable data only: object and divider entries, each a prefab with a length, plus an object
 * count.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ObjectArraySpawner : MonoBehaviour
{
    public SpawnerObject[] objects;
    public SpawnerObject[] dividers;
    public int objectCount = 2;
}

[System.Serializable]
public class SpawnerObject
{
    public GameObject prefab;
    public float length;
}
