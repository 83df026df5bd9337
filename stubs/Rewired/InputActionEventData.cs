// Stand-in for Rewired's InputActionEventData: what an input event delegate is given, the action
// and its value in the frame of the event.
using Rewired.StandIn;

namespace Rewired
{
    public partial struct InputActionEventData
    {
        internal InputActionEventData(Player player, int actionId, InputActionEventType eventType)
        {
            this.player = player;
            this.actionId = actionId;
            this.eventType = eventType;
        }

        public Player player { get; }
        public int actionId { get; }
        public InputActionEventType eventType { get; }
        public string actionName => InputManagerData.GetAction(actionId)?.name ?? string.Empty;

        public float GetAxis() => player?.GetAxis(actionId) ?? 0f;

        public bool GetButton() => player != null && player.GetButton(actionId);
    }
}
