/*
 * Provides sound effects to the scene through one static instance: random clip lookup by SfxType
 * and a pool of SfxSource objects. Clients take a source with GetSfxSource, and SfxSource.Detach
 * hands it back, where the release callback deactivates it. SoundsList groups the clip variants
 * for one effect type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;

public class SfxManager : MonoBehaviour {
    public static SfxManager Instance;

    /// <summary>
    /// Indexed by the integer value of SfxType, so list order must match the enum's order.
    /// </summary>
    [SerializeField] private List<SoundsList> sfxClips;
    [SerializeField] private SfxSource sfxSourcePrefab;

    [Header("Debug")]
    [SerializeField] private IObjectPool<SfxSource> sfxSources;

    #region Pools

    [Header("Pooling options")]
    [Tooltip("Throw an exception if we try to return an existing item, already in the pool")]
    [SerializeField]
    private bool collectionCheck = true;

    [Tooltip("Extra options to control the pool capacity and maximum size")]
    [SerializeField]
    private int defaultCapacity = 20;

    [SerializeField] private int maxSize = 100;

    #endregion Pools

    private void Awake() {
        Instance = this;
        // collectionCheck makes a double release throw, defaultCapacity sizes the initial storage,
        // and maxSize caps the number of idle sources kept; releases beyond that cap destroy the
        // source.
        sfxSources = new ObjectPool<SfxSource>(CreateSfxSource, OnGetFromPool, OnReleaseToPool, OnDestroyPooledObject,
            collectionCheck, defaultCapacity, maxSize);
    }

    public AudioClip GetSfxSound(SfxType sfxType) {
        // Integer Random.Range excludes its upper bound, so with three clips it picks 0, 1 or 2.
        return sfxClips[(int) sfxType].soundClips[UnityEngine.Random.Range(0, sfxClips[(int) sfxType].soundClips.Length)];
    }

    public SfxSource GetSfxSource() {
        return sfxSources.Get();
    }

    private SfxSource CreateSfxSource() {
        SfxSource newSfxSource = Instantiate(sfxSourcePrefab);
        // Each source keeps the pool so it can release itself in Detach.
        newSfxSource.ObjectPool = sfxSources;

        return newSfxSource;
    }

    #region Pooling

    /// <summary>
    /// Nothing is reactivated here; SfxSource.Init activates the object when it is attached.
    /// </summary>
    private void OnGetFromPool(SfxSource pooledObject) {
    }

    private void OnReleaseToPool(SfxSource pooledObject) {
        pooledObject.gameObject.SetActive(false);
    }

    private void OnDestroyPooledObject(SfxSource pooledObject) {
        Destroy(pooledObject.gameObject);
    }

    #endregion Pooling
}

[Serializable]
public class SoundsList {
    public AudioClip[] soundClips;
}
