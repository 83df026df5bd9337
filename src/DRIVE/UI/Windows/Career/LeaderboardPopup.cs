/*
 * Shows a leaderboard as a popup. Flow shows the screen, builds a fresh event loop, slides and
 * fades the photo panel in, puts the doodle for the given car class into its container and creates
 * one row per record. It then waits for the loop to finish before hiding. The two Flow overloads
 * do the same for local entries and for PlayFab entries. Rows are kept in recordElements, so each
 * Flow destroys the previous rows before adding new ones.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.UI.Core;
using DRIVE.UI.Windows.Career.Elements;
using DRIVE.UI.Windows.Career.Logbook.Elements;
using DRIVE.UI.Windows.Career.Logbook.Leaderboards;
using DRIVE.UI.Windows.FinalScreen;
using DRIVE.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace DRIVE.UI.Windows.Career
{
    public class LeaderboardPopup : ScreenSingleton<LeaderboardPopup, VoidC>
    {
        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Image backgroundImage;

        [SerializeField]
        private RectTransform entriesContainer;

        [SerializeField]
        private FinalScreenRecordElement entryPrefab;

        [SerializeField]
        private RandomRotationUI contentRotation;

        [SerializeField]
        private RectTransform photoContainer;

        [SerializeField]
        private GameObject replayDataParent;

        [SerializeField]
        private TMP_Text replayDataContent;

        [SerializeField]
        private Vector3 startPosition;

        [SerializeField]
        private Vector3 endPosition;

        [SerializeField]
        private float moveInDuration;

        [SerializeField]
        private Ease easingType;

        [SerializeField]
        private RectTransform classDoodleContainer;

        /// <summary>
        /// Holds the rows made by the last InitializeEntries call. DestroyElement removes each one
        /// from this list and from the scene together.
        /// </summary>
        private readonly List<FinalScreenRecordElement> recordElements =
            new List<FinalScreenRecordElement>();

        private void Awake()
        {
            Insta.Init(this);
            // The listener is added once in Awake, so repeated Flow calls do not add it again.
            backButton.onClick.AddListener(() => controller.RaiseEvent(new GoBackEvent()));
        }

        public async UniTask Flow(
            List<LeaderboardEntry> records,
            ClassType classType = ClassType.D)
        {
            Show(true);
            EventLoop eventLoop = new EventLoop("Leaderboard Popup", this);
            InitializeHandlers(eventLoop);
            AnimatePopup();
            UpdateClassDoodle(classType);
            InitializeEntries(records);
            // Flow returns only after the loop ends, and the popup stays visible until then.
            await controller.RunLoop(eventLoop);
            Hide(true);
        }

        public async UniTask Flow(
            List<PlayFabLeaderboardEntry> records,
            ClassType classType = ClassType.D)
        {
            Show(true);
            EventLoop eventLoop = new EventLoop("Leaderboard Popup", this);
            InitializeHandlers(eventLoop);
            AnimatePopup();
            UpdateClassDoodle(classType);
            InitializeEntries(records);
            await controller.RunLoop(eventLoop);
            Hide(true);
        }

        protected override void InitializeHandlers(EventLoop eventLoop)
        {
            base.InitializeHandlers(eventLoop);
            // OnGoBack is awaited first, and only then is the same event enqueued on the
            // controller. The duel request is therefore handed on only after that step completes.
            eventLoop.AddHandler(async delegate(QuickRaceWindow.PlayDuelEvent e)
            {
                await OnGoBack();
                controller.EnqueueEvent(e);
            });
        }

        private void InitializeEntries(List<LeaderboardEntry> records)
        {
            RemoveAllRecordElements();
            foreach (LeaderboardEntry record in records)
            {
                FinalScreenRecordElement recordElement = Instantiate(
                    entryPrefab,
                    entriesContainer);
                recordElement.UpdateElement(record);
                recordElements.Add(recordElement);
            }
        }

        private void InitializeEntries(List<PlayFabLeaderboardEntry> records)
        {
            RemoveAllRecordElements();
            foreach (PlayFabLeaderboardEntry record in records)
            {
                FinalScreenRecordElement recordElement = Instantiate(entryPrefab, entriesContainer);
                recordElement.UpdateElement(record);
                recordElements.Add(recordElement);
            }
        }

        private void RemoveAllRecordElements()
        {
            // Walks backwards because DestroyElement removes the entry at the given index. A
            // forward loop would shift the later entries and skip some of them.
            for (int i = recordElements.Count - 1; i >= 0; i--)
            {
                DestroyElement(i);
            }
        }

        private void UpdateClassDoodle(ClassType classType)
        {
            // Clears old doodles from back to front. In edit mode, DestroyImmediate removes a
            // child at once and shifts the indices above it.
            for (int i = classDoodleContainer.childCount - 1; i >= 0; i--)
            {
                Transform child = classDoodleContainer.GetChild(i);
                if (Application.isPlaying)
                {
                    Destroy(child.gameObject);
                }
                else
                {
                    DestroyImmediate(child.gameObject);
                }
            }

            // The first definition with a matching class is used. If none matches, or it has no
            // doodle prefab, the container is left empty.
            CarClassDefinition classDef = CarSetupsManager.Get.resources.classDefinitions
                .FirstOrDefault(c => c.classType == classType);
            if (classDef != null && classDef.doodlePrefab != null)
            {
                ClassDoodleElement doodle = Instantiate(
                    classDef.doodlePrefab,
                    classDoodleContainer);
                doodle.SetColor(classDef.accentColor);
            }
        }

        private void DestroyElement(int index)
        {
            // Destroy defers removal to the end of the frame and works only in play mode, so edit
            // mode uses DestroyImmediate instead.
            if (Application.isPlaying)
            {
                Destroy(recordElements[index].gameObject);
            }
            else
            {
                DestroyImmediate(recordElements[index].gameObject);
            }

            recordElements.RemoveAt(index);
        }

        public void SetReplayDataContent(ReplayReplayData replayReplayData)
        {
            replayDataParent.SetActive(true);
            // The first assignment overwrites the previous text and the next two append to it. The
            // result is three newline-terminated lines: title, description and file path.
            string text = "Title: " + replayReplayData.replayTitle + "\n";
            replayDataContent.text = text;
            TMP_Text target = replayDataContent;
            target.text = target.text + "Description: "
                + replayReplayData.replayDescription + "\n";
            TMP_Text target2 = replayDataContent;
            target2.text = target2.text + "Downloaded FilePath: "
                + replayReplayData.replayFilePath + "\n";
        }

        private void AnimatePopup()
        {
            // Picks a new random tilt so each opening looks different.
            contentRotation.Rotate();
            photoContainer.localPosition = startPosition;
            // A zero-duration fade sets the background alpha to 0 at once, so the fade-in below
            // always starts from transparent.
            backgroundImage.DOFade(0f, 0f);
            // The move and the fade share the same duration and easing, so they run in step. Flow
            // does not wait for them to finish.
            photoContainer.DOLocalMove(endPosition, moveInDuration).SetEase(easingType);
            backgroundImage.DOFade(0.5f, moveInDuration).SetEase(easingType);
        }
    }
}
