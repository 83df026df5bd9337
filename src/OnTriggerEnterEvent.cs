/*
 * Forwards each trigger entry on this object to an inspector-assignable UnityEvent that carries
 * the entering collider.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnTriggerEnterEvent : MonoBehaviour
{
    public UnityEvent<Collider> onTriggerEnter;

    private void OnTriggerEnter(Collider collider)
    {
        onTriggerEnter?.Invoke(collider);
    }
}
