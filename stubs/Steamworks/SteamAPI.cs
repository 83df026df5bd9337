// Stand-in for Steamworks.NET's API classes (Steamworks: SteamAPI, SteamClient, SteamUtils,
// SteamFriends, SteamUser, SteamUserStats, Packsize, DllCheck), the members the game calls. No
// Steam client runs here unless a test starts one (Steamworks.StandIn.SteamClientStandIn);
// without SteamAPI.Init the calls answer as Steam does when not initialized (false, empty).
using System;
using System.Text;
using Steamworks.StandIn;

namespace Steamworks
{
    public static partial class SteamAPI
    {
        /// <summary>True (Steam would restart the game) unless a Steam client launched it.</summary>
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) => !SteamClientStandIn.Current.running;

        /// <summary>True only when a Steam client runs with a user logged in.</summary>
        public static bool Init()
        {
            var client = SteamClientStandIn.Current;
            client.apiInitialized = client.running;
            return client.apiInitialized;
        }

        public static void Shutdown()
        {
            SteamClientStandIn.Current.apiInitialized = false;
        }

        /// <summary>Nothing is pending: no callback is ever registered here.</summary>
        public static void RunCallbacks() { }

        internal static SteamClientStandIn.Client Api
        {
            get
            {
                var client = SteamClientStandIn.Current;
                return client.apiInitialized ? client : null;
            }
        }
    }

    public static partial class Packsize
    {
        public static bool Test() => true;
    }

    public static partial class DllCheck
    {
        public static bool Test() => true;
    }

    public static partial class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            SteamClientStandIn.Current.warningHook = pFunction;
        }
    }

    public static partial class SteamUtils
    {
        public static bool IsSteamRunningOnSteamDeck() => false;
    }

    public static partial class SteamFriends
    {
        /// <summary>The logged-in user's name; empty without SteamAPI.Init.</summary>
        public static string GetPersonaName() => SteamAPI.Api?.personaName ?? "";

        /// <summary>The user's own name for their own id; "[unknown]" for anyone else.</summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            var api = SteamAPI.Api;
            if (api == null) return "";
            return steamIDFriend.m_SteamID == api.steamId ? api.personaName : "[unknown]";
        }
    }

    public static partial class SteamUser
    {
        /// <summary>Fills the buffer with the ticket (see SteamClientStandIn) and gives its handle;
        /// an invalid handle and no bytes without SteamAPI.Init or when the buffer is too small.</summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket, ref SteamNetworkingIdentity pSteamNetworkingIdentity)
        {
            pcbTicket = 0;
            var api = SteamAPI.Api;
            if (api == null || pTicket == null) return HAuthTicket.Invalid;
            var bytes = Encoding.UTF8.GetBytes(api.steamId + ":" + api.personaName);
            if (bytes.Length > cbMaxTicket || bytes.Length > pTicket.Length) return HAuthTicket.Invalid;
            Array.Copy(bytes, pTicket, bytes.Length);
            pcbTicket = (uint)bytes.Length;
            var handle = api.nextTicket++;
            api.activeTickets.Add(handle);
            return new HAuthTicket(handle);
        }

        public static void CancelAuthTicket(HAuthTicket hAuthTicket)
        {
            SteamAPI.Api?.activeTickets.Remove(hAuthTicket.m_HAuthTicket);
        }
    }

    /// <summary>Every name is a stat (0 until set) and an achievement; StoreStats sends them.</summary>
    public static partial class SteamUserStats
    {
        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            var api = SteamAPI.Api;
            if (api == null || pchName == null) return false;
            api.stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            var api = SteamAPI.Api;
            if (api == null || pchName == null) return false;
            api.stats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            var api = SteamAPI.Api;
            if (api == null || pchName == null) return false;
            pbAchieved = api.achievements.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            var api = SteamAPI.Api;
            if (api == null || pchName == null) return false;
            api.achievements.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            var api = SteamAPI.Api;
            if (api == null) return false;
            foreach (var pair in api.stats) api.storedStats[pair.Key] = pair.Value;
            api.storedAchievements.UnionWith(api.achievements);
            return true;
        }
    }
}
