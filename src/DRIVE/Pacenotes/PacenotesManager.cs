/*
 * Spawns and drives the pacenote triggers for a race. RaceStart clears the container and creates
 * one PacenoteObject for each entry that has at least one type. Only triggers whose requiredLevel
 * is within the player's ride count for the selected track direction are enabled. When a trigger
 * fires, ChangePaceNoteImage sends its types to the copilot. For visible notes it also shows their
 * icons in the UI images for pacenoteShowTime seconds. EndRace deactivates all spawned triggers.
 */
using System.Collections;
using System.Collections.Generic;
using DRIVE.Copilot;
using DRIVE.Managers;
using DRIVE.TrackPaths.Configs;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DRIVE.Pacenotes
{
    public class PacenotesManager : MonoBehaviourSingleton<PacenotesManager>
    {
        [SerializeField]
        private PacenoteObject pacenoteObjectPrefab;

        [SerializeField]
        private Transform pacenoteObjectsContainer;

        [SerializeField]
        private float pacenoteShowTime = 2f;

        [SerializeField]
        private List<Image> pacenoteImages = new List<Image>();

        private List<PacenoteObject> pacenoteObjects = new List<PacenoteObject>();

        CopilotController copilotController;

        void Start()
        {
            copilotController = FindObjectOfType<CopilotController>();
        }

        public void RaceStart(TrackPathDefinition definition)
        {
            // Walks children backwards while destroying them. DestroyImmediate is used outside
            // play mode, where Destroy cannot be called.
            for (int i = pacenoteObjectsContainer.childCount - 1; i >= 0; i--)
            {
                var child = pacenoteObjectsContainer.GetChild(i);
                
                if (Application.isPlaying)
                {
                    Destroy(child.gameObject);
                }
                else
                {
                    DestroyImmediate(child.gameObject);
                }
            }
            
            pacenoteObjects = new List<PacenoteObject>();

            // The ride count on the selected track, in the matching direction, acts as the level.
            // For example, a note with requiredLevel 3 stays disabled until that direction has
            // been driven 3 times.
            var playerLevel = definition.isReversed
                ? BiomesManager.Get.SelectedTrack.TotalRidesReversed
                : BiomesManager.Get.SelectedTrack.TotalRidesNormal;

            foreach (TrackPathPacenotes pacenotes in definition.pacenotes)
            {
                if (pacenotes.pacenoteTypeDefinition.Count > 0)
                {
                    var pacenoteObject = Instantiate(pacenoteObjectPrefab, pacenoteObjectsContainer);
                    pacenoteObject.transform.position = pacenotes.position;
                    pacenoteObject.transform.forward = pacenotes.forward;
                    pacenoteObject.Init(pacenotes, ChangePaceNoteImage);
                    pacenoteObject.gameObject.SetActive(pacenotes.requiredLevel <= playerLevel);

                    pacenoteObjects.Add(pacenoteObject);
                }
            }
        }

        private void ChangePaceNoteImage(TrackPathPacenotes nextPacenotes)
        {
            // The copilot receives every pacenote, visible or not. Only visible ones change the
            // on-screen icons.
            copilotController.PlayPacenote(nextPacenotes.pacenoteTypeDefinition, nextPacenotes.visible);
            
            if (!nextPacenotes.visible)
            {
                return;
            }

            foreach (var image in pacenoteImages)
            {
                image.gameObject.SetActive(false);
            }

            // Types map to images by index: the i-th type goes into the i-th image. Images past
            // the type count stay hidden after the reset above.
            for (int i = 0; i < nextPacenotes.pacenoteTypeDefinition.Count; i++)
            {
                var pacenoteTypeDefinition = nextPacenotes.pacenoteTypeDefinition[i];

                if (pacenoteImages[i] == null)
                {
                    continue;
                }

                pacenoteImages[i].sprite = pacenoteTypeDefinition.icon;
                pacenoteImages[i].gameObject.SetActive(true);
            }

            // Restarting the coroutine by name resets the hide timer, so an earlier timer cannot
            // hide newly shown icons early.
            StopCoroutine("HidePaceNote");
            StartCoroutine("HidePaceNote");
        }

        IEnumerator HidePaceNote()
        {
            yield return new WaitForSeconds(pacenoteShowTime);
            foreach (var image in pacenoteImages)
            {
                image.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only deactivates the triggers. They are destroyed on the next RaceStart.
        /// </summary>
        public void EndRace()
        {
            foreach (var pacenoteObject in pacenoteObjects)
            {
                pacenoteObject.gameObject.SetActive(false);
            }
        }
    }
}
