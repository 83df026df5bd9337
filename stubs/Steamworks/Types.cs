// Stand-in for Steamworks.NET's value types and delegates (Steamworks), the ones the game uses.
// Plain.
using System;
using System.Text;

namespace Steamworks
{
    [Serializable]
    public partial struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value) => new AppId_t(value);
    }

    [Serializable]
    public partial struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }
    }

    [Serializable]
    public partial struct HAuthTicket
    {
        public static readonly HAuthTicket Invalid = new HAuthTicket(0);

        public uint m_HAuthTicket;

        public HAuthTicket(uint value)
        {
            m_HAuthTicket = value;
        }
    }

    /// <summary>Whom a ticket is for; the game passes an empty one.</summary>
    public partial struct SteamNetworkingIdentity { }

    public partial struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
    }

    /// <summary>The answer Steam sends once a ticket is ready (kept by the game as a field type).</summary>
    public partial struct GetAuthSessionTicketResponse_t { }

    /// <summary>A registration for a Steam callback (kept by the game as a field type).</summary>
    public sealed partial class Callback<T> { }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);
}
