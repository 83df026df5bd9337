/*
 * Swaps between two track objects whenever player 0 releases the "Change Track" button. The
 * Rewired handler is registered in Awake and removed in OnDestroy, so it does not outlive this
 * component.
 */
using DRIVE.CarSetups;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.Rally
{
    public class ChangeTrack : MonoBehaviour
    {
        [SerializeField]
        private GameObject track1;

        [SerializeField]
        private GameObject track2;

        private Player player;

        private void Awake()
        {
            player = ReInput.players.GetPlayer(0);
            player.AddInputEventDelegate(ChangeTrackMesh, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Change Track");
        }

        private void OnDestroy()
        {
            player.RemoveInputEventDelegate(ChangeTrackMesh);
        }

        private void ChangeTrackMesh(InputActionEventData inputActionEventData)
        {
            // activeInHierarchy is checked, so a first track hidden by an inactive parent counts
            // as off, and the first track is then shown.
            if (track1.activeInHierarchy)
            {
                track1.SetActive(false);
                track2.SetActive(true);
                return;
            }

            track1.SetActive(true);
            track2.SetActive(false);
        }
    }
}
