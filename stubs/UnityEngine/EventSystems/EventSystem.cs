// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the first enabled event system is
// current; it keeps the selected object and tells the old and new selection (OnDeselect,
// OnSelect), and each frame lets its enabled input module process. No raycaster exists here, so
// a raycast hits nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public partial class EventSystem : UIBehaviour
    {
        /// <summary>The enabled event systems, in the order they were enabled.</summary>
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        [SerializeField]
        private bool m_sendNavigationEvents = true;

        [NonSerialized]
        private GameObject selected;

        [NonSerialized]
        private bool selecting;

        protected EventSystem() { }

        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        public bool sendNavigationEvents
        {
            get => m_sendNavigationEvents;
            set => m_sendNavigationEvents = value;
        }

        public GameObject currentSelectedGameObject => selected;

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        /// <summary>
        /// Changes the selection: the old object's handlers get OnDeselect, then the new one's get
        /// OnSelect. Selecting again while those run is refused, as in Unity.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError($"EventSystem: {selected} was not selected, because a selection change is already running.");
                return;
            }
            selecting = true;
            try
            {
                if (selected == this.selected) return;
                Send<IDeselectHandler>(this.selected, h => h.OnDeselect(pointer));
                this.selected = selected;
                Send<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally
            {
                selecting = false;
            }
        }

        /// <summary>Finds what lies under the pointer. No graphic raycaster exists here, so the
        /// list comes back empty.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }

        /// <summary>Lets the first enabled input module on this object process, as Unity does
        /// each frame.</summary>
        protected virtual void Update()
        {
            if (current != this) return;
            foreach (var module in GetComponents<BaseInputModule>())
            {
                if (!module.IsActive()) continue;
                module.Process();
                break;
            }
        }

        /// <summary>
        /// Sends an event to the enabled components of an active object that handle it, as
        /// Unity's ExecuteEvents does; a handler's error is logged and the others still run.
        /// </summary>
        internal static void Send<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (var component in target.GetComponents<Component>())
            {
                if (!(component is T handler)) continue;
                if (component is Behaviour behaviour && !behaviour.isActiveAndEnabled) continue;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
