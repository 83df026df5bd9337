/*
 * Plays pooled one-shot sounds. Init parents the source at a target's origin and activates it,
 * PlayOneSound layers clips on its AudioSource, and Detach reparents it under SfxManager and
 * releases it to the pool that set ObjectPool.
 */
using UnityEngine;
using UnityEngine.Pool;

public class SfxSource : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    private Rigidbody rb;

    private IObjectPool<SfxSource> objectPool;
    public IObjectPool<SfxSource> ObjectPool
    {
        set { objectPool = value; }
    }

    public void Init(Transform newParent)
    {
        transform.parent = newParent;
        transform.localPosition = Vector3.zero;
        gameObject.SetActive(true);
    }

    public void PlayOneSound(SfxType sfxType, float volume = 1f)
    {
        audioSource.PlayOneShot(SfxManager.Instance.GetSfxSound(sfxType), volume);
    }

    public void PlayOneSound(AudioClip audioClip, float volume = 1f)
    {
        audioSource.PlayOneShot(audioClip, volume);
    }

    public void Detach()
    {
        // Reparenting first stops a released source from following, or living under, the object it
        // served.
        transform.parent = SfxManager.Instance.transform;
        objectPool.Release(this);
    }
}
