// Stand-in for Rewired's ReInput: the entry to the input system, always ready, with one player,
// a keyboard and a mouse (no joysticks), the Input Manager's actions and the user data store.
using System;
using System.Collections.Generic;
using Rewired.Data;
using Rewired.StandIn;

namespace Rewired
{
    public static partial class ReInput
    {
        private static readonly UserDataStore store = new UserDataStore();

        public static bool isReady => true;

        public static PlayerHelper players { get; } = new PlayerHelper();

        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public static MappingHelper mapping { get; } = new MappingHelper();

        /// <summary>Saves and loads the player's maps (see Rewired.Data.UserDataStore).</summary>
        public static UserDataStore userDataStore => store;

        /// <summary>Never raised: no controller is plugged in or out here.</summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        /// <summary>Never raised: no controller is plugged in or out here.</summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public sealed partial class PlayerHelper
        {
            internal PlayerHelper() { }

            /// <summary>Player 0; null for any other id, as there is one player.</summary>
            public Player GetPlayer(int playerId) => playerId == 0 ? InputState.Player : null;
        }

        public sealed partial class ControllerHelper
        {
            private readonly IList<Controller> all;

            internal ControllerHelper()
            {
                all = new List<Controller> { InputState.Keyboard, InputState.Mouse }.AsReadOnly();
            }

            public Keyboard Keyboard => InputState.Keyboard;

            public Mouse Mouse => InputState.Mouse;

            /// <summary>The keyboard, then the mouse.</summary>
            public IList<Controller> Controllers => all;

            /// <summary>The keyboard: it is the device the player uses here.</summary>
            public Controller GetLastActiveController() => InputState.Keyboard;

            /// <summary>The keyboard or the mouse (id 0); null for anything else.</summary>
            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                if (controllerId != 0) return null;
                switch (controllerType)
                {
                    case ControllerType.Keyboard: return InputState.Keyboard;
                    case ControllerType.Mouse: return InputState.Mouse;
                    default: return null;
                }
            }
        }

        public sealed partial class MappingHelper
        {
            internal MappingHelper() { }

            /// <summary>The action with that id, or null.</summary>
            public InputAction GetAction(int actionId) => InputManagerData.GetAction(actionId);

            /// <summary>The action with that name, or null.</summary>
            public InputAction GetAction(string actionName) => InputManagerData.GetAction(actionName);

            /// <summary>The id of the action with that name, or -1.</summary>
            public int GetActionId(string actionName) => InputManagerData.GetAction(actionName)?.id ?? -1;
        }
    }
}
