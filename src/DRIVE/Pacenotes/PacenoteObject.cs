/*
 * Trigger volume placed along a track for one set of pacenotes. When a collider tagged Player
 * enters, it deactivates itself and passes its pacenotes to the callback given in Init. When
 * selected in the editor, it draws a translucent red box and one icon per pacenote type.
 */
using DRIVE.TrackPaths.Configs;
using UnityEngine;
using UnityEngine.Events;

namespace DRIVE.Pacenotes
{
    public class PacenoteObject : MonoBehaviour
    {
        public TrackPathPacenotes pacenotes;

        private readonly UnityEvent triggerEvent = new UnityEvent();

        public void Init(TrackPathPacenotes objectPacenotes, UnityAction<TrackPathPacenotes> callback)
        {
            pacenotes = objectPacenotes;

            // Clearing first lets Init be called again on the same object without stacking up old
            // callbacks.
            triggerEvent.RemoveAllListeners();
            triggerEvent.AddListener(PaceNoteReached);
            // PaceNoteReached is added first, so the object is deactivated before the callback
            // runs.
            triggerEvent.AddListener(() => { callback.Invoke(pacenotes); });
        }

        public void PaceNoteReached()
        {
            gameObject.SetActive(false);
        }


        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                triggerEvent.Invoke();
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
            Gizmos.color = new Color(1, 0, 0, 0.5f);
            Gizmos.DrawCube(Vector3.zero, Vector3.one);

            var iconPosition = transform.position;
            // Shifts left by half the icon row. For 4 types, x starts at -10 and the icons land at
            // -5, 0, 5 and 10 relative to the object, each one 5 units higher than the last.
            iconPosition.x -= 5f * pacenotes.pacenoteTypeDefinition.Count / 2f;

            foreach (var pacenote in pacenotes.pacenoteTypeDefinition)
            {
                iconPosition.x += 5;
                iconPosition.y += 5;
                Gizmos.DrawIcon(iconPosition, pacenote.icon.name + ".png");
            }
        }
    }
}
