/*
 * A component whose Start and Update bodies are empty, so attaching it changes nothing.
 */
using UnityEngine;

public class TrackPathDebuggerAnimator : MonoBehaviour
{
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }
}
