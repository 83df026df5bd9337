/*
 * Base for screens that exist once per scene. The static Get finds the instance on first use,
 * caches it and records it as disposable. Show activates the window, realigns the UI stack depth,
 * configures the shared top and bottom bars, and opens a completion source that Task awaits. Hide
 * resolves that source with null, while a later Show first finishes the previous session and
 * cancels its pending result. Dispose clears the cache, so the next Get searches the scene again.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRIVE.UI.Core {
    internal static class AllScreenSingletons {
        /// <summary>
        /// Gets an entry each time Get has to search the scene for an instance.
        /// </summary>
        public static readonly List<IDisposable> Singletons = new();
    }

    public class ScreenSingleton<T, TR> : MonoBehaviour, IDisposable, IScreenSingleton where T : ScreenSingleton<T, TR> where TR : class
    {
        [SerializeField] private Utils.UI.TransitionPresetType onShowPresetType;
        [SerializeField] private Utils.UI.TransitionPresetType onHidePresetType;
        private static T instance;

        /// <summary>
        /// Created on each Show and never cleared, so every Show after the first runs Finish(false)
        /// before anything else.
        /// </summary>
        private UniTaskCompletionSource<TR> completer;

        [Space]
        [SerializeField] private bool isMoneyVisible = true;

        [SerializeField] protected bool isPopup;

        [SerializeField] protected bool isTopBarVisible;
        [Space]
        [SerializeField] private bool isBackActive;

        [SerializeField] protected bool isBottomBarVisible;

        [InstaBind] protected Controller controller;

        protected UIWindow Window => gameObject.GetComponent<UIWindow>();
        public bool Visible       => Window.Visible;

        public async UniTask<TR> Task() {
            return await completer.Task;
        }

        protected TopBar TopBar => ScreenSingleton<TopBar, VoidC>.Get;
        protected BottomBar BottomBar => ScreenSingleton<BottomBar, VoidC>.Get;

        public static T Get {
            get {
                if (instance != null) return instance;

                // If no object of type T exists, instance stays null and the next call searches
                // again.
                instance = FindObjectOfType(typeof(T)) as T;
                AllScreenSingletons.Singletons.Add(instance);
                return instance;
            }
        }

        public T Show(bool playTransition = true) {
            EventSystem.current.SetSelectedGameObject(null);
            
            // An earlier session is cancelled and its window deactivated without a transition.
            // Visible is then false, so the re-show goes ahead.
            if (completer != null) Finish(false);
            if (Visible)
                return instance;

            completer = new UniTaskCompletionSource<TR>();
            Window.SetActive(true);
            UpdateOrder();

            RefreshBarsVisibility();

            OnShow(playTransition);
            InitializeBottomBar();

            return instance;
        }

        public void RefreshBarsVisibility() {
            // Popups leave the bars as the screen beneath set them. Full screens give the bars the
            // window's sorting order, so they render on its layer.
            if (isPopup) return;

            TopBar.Initialize(isBackActive, isMoneyVisible);
            TopBar.UpdateSortingOrder(Window.SortingOrder);
            TopBar.IsVisible = isTopBarVisible;

            BottomBar.Initialize();
            BottomBar.UpdateSortingOrder(Window.SortingOrder);
            BottomBar.IsVisible = isBottomBarVisible;
        }

        protected virtual void InitializeHandlers(EventLoop eventLoop) {
            AddTopBarHandlers(eventLoop);
            AddBottomBarHandlers(eventLoop);

            RefreshBarsVisibility();
            InitializeBottomBar();
        }

        private void AddTopBarHandlers(EventLoop eventLoop) {
        }

        private void AddBottomBarHandlers(EventLoop eventLoop) {
            eventLoop.AddHandler<GoBackEvent>(async (e) => {
                await OnGoBack();
            });
        }

        protected virtual async UniTask OnGoBack() {
            // By default, going back cancels the controller's latest loop; subclasses override
            // this for other behaviour.
            controller.CancelLatestLoop();
        }

        private void UpdateOrder() {
            UIManager.Get.AlignStackZ();
        }

        public void Hide(bool playTransition = true) {
            if (!Window.Visible) return;

            // Awaiters receive null. The TrySetCanceled in Finish then does nothing, because the
            // source is already completed.
            completer?.TrySetResult(null);
            Finish(playTransition);
        }

        private void Finish(bool playTransition) {
            OnFinish(playTransition);
            Window.SetActive(false);

            // Realigns after deactivating, so the remaining visible windows are restacked.
            UpdateOrder();
            completer?.TrySetCanceled();
        }

        public void TempHide() {
            // Deactivates without finishing, so the pending Task stays open and the stack is not
            // realigned.
            Window.SetActive(false);
        }

        public virtual void Dispose() {
            instance = null;
        }

        public virtual void OnShow(bool playTransition) {
            if(!playTransition) return;
            
            Utils.MonoBehaviourSingleton<Utils.UI.ScreenTransition>.Get.Play(onShowPresetType);
        }

        public virtual void OnFinish(bool playTransition) {
            if(!playTransition) return;
            
            Utils.MonoBehaviourSingleton<Utils.UI.ScreenTransition>.Get.Play(onHidePresetType);
        }

        public virtual void InitializeBottomBar() {
        }
    }
}
