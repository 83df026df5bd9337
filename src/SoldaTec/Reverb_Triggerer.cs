/*
 * Turns on the reverb zone on this object when any collider enters its trigger, and turns it off
 * when any collider leaves.
 */
using UnityEngine;

namespace SoldaTec
{
    public class Reverb_Triggerer : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            gameObject.GetComponent<AudioReverbZone>().enabled = true;
        }
        private void OnTriggerExit(Collider other)
        {
            gameObject.GetComponent<AudioReverbZone>().enabled = false;
        }
    }
}
