// Stand-in for the PlayFab SDK's PlayFab.PlayFabSettings: the title id (which the SDK's settings
// asset would give; here the in-memory server's title) and the signed-in player's session.
using PlayFab.StandIn;

namespace PlayFab
{
    public static partial class PlayFabSettings
    {
        private static string titleId;

        /// <summary>The session of the last login; its fields are empty while logged out.</summary>
        public static readonly PlayFabAuthenticationContext staticPlayer = new PlayFabAuthenticationContext();

        /// <summary>The title's id; until set, the in-memory server's own title id.</summary>
        public static string TitleId
        {
            get => titleId ?? PlayFabBackend.TitleId;
            set => titleId = value;
        }
    }
}
