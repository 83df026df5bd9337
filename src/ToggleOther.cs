/*
 * Drives other objects from this object's active state. Enabling it activates them and disabling
 * it deactivates them; mirror inverts both. onEnable and onDisable switch each direction off
 * independently.
 */
using UnityEngine;


public class ToggleOther : MonoBehaviour
{
    [SerializeField] bool onEnable = true;
    [SerializeField] bool onDisable = true;
    [SerializeField] bool mirror;
    [SerializeField] GameObject[] otherObjects;

    private void OnEnable()
    {
        if (!onEnable) return;
        // The loop variable shadows the component's own gameObject property, so only the listed
        // objects are changed.
        foreach (var gameObject in otherObjects)
        {
            gameObject.SetActive(!mirror);
        }
    }

    private void OnDisable()
    {
        if (!onDisable) return;
        foreach (var gameObject in otherObjects)
        {
            gameObject.SetActive(mirror);
        }
    }
}
