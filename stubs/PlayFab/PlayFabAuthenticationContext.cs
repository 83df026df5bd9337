// Stand-in for the PlayFab SDK's PlayFab.PlayFabAuthenticationContext: the session a login gives
// (player id, session ticket, entity token).
namespace PlayFab
{
    public partial class PlayFabAuthenticationContext
    {
        public string PlayFabId;
        public string ClientSessionTicket;
        public string EntityToken;

        internal bool IsClientLoggedIn() => !string.IsNullOrEmpty(ClientSessionTicket);

        internal void CopyFrom(PlayFabAuthenticationContext other)
        {
            PlayFabId = other?.PlayFabId;
            ClientSessionTicket = other?.ClientSessionTicket;
            EntityToken = other?.EntityToken;
        }

        /// <summary>Drops the session, as ForgetAllCredentials does.</summary>
        internal void ForgetAllCredentials() => CopyFrom(null);
    }
}
