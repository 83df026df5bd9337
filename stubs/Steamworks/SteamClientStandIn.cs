// Part of the Steamworks.NET stand-in, for tests: no Steam client runs here, so the game starts
// as outside Steam (SteamAPI.RestartAppIfNecessary answers true, SteamAPI.Init false). A test may
// call StartLoggedIn to have a client running that launched the game, with a user logged in;
// stats and achievements are then kept in memory for the run. EngineLoop.Reset ends it (call
// StartLoggedIn after the reset).
//
// Auth tickets are plain: the bytes are the UTF-8 text "<steamId>:<personaName>" of the user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace Steamworks.StandIn
{
    public static partial class SteamClientStandIn
    {
        /// <summary>The first SteamID of an individual account; the user's id adds a number made
        /// from the name.</summary>
        private const ulong IndividualAccountBase = 76561197960265728UL;

        internal sealed class Client
        {
            public bool running;
            public bool apiInitialized;
            public string personaName = "";
            public ulong steamId;
            public uint nextTicket = 1;
            public readonly HashSet<uint> activeTickets = new HashSet<uint>();
            public readonly Dictionary<string, int> stats = new Dictionary<string, int>();
            public readonly HashSet<string> achievements = new HashSet<string>();
            public readonly Dictionary<string, int> storedStats = new Dictionary<string, int>();
            public readonly HashSet<string> storedAchievements = new HashSet<string>();
            public SteamAPIWarningMessageHook_t warningHook;
        }

        private static readonly LoopSession session = new LoopSession();
        private static Client client;

        internal static Client Current
        {
            get
            {
                if (session.Changed() || client == null) client = new Client();
                return client;
            }
        }

        /// <summary>From now until the loop resets, a Steam client runs, launched the game and has
        /// this user logged in.</summary>
        public static void StartLoggedIn(string personaName)
        {
            var c = Current;
            c.running = true;
            c.personaName = personaName ?? "";
            c.steamId = IndividualAccountBase + NameNumber(c.personaName);
        }

        public static bool IsRunning => Current.running;

        /// <summary>The logged-in user's SteamID (0 when no client runs).</summary>
        public static ulong SteamId => Current.steamId;

        /// <summary>The auth session tickets issued and not cancelled.</summary>
        public static int ActiveTicketCount => Current.activeTickets.Count;

        /// <summary>The stats StoreStats has sent.</summary>
        public static IReadOnlyDictionary<string, int> StoredStats => new Dictionary<string, int>(Current.storedStats);

        /// <summary>The achievements StoreStats has sent.</summary>
        public static IReadOnlyCollection<string> StoredAchievements => Current.storedAchievements.ToList();

        /// <summary>
        /// What Steam's web API answers a game server for a session ticket: the id (as text) and
        /// name of the user it was issued to, while the client runs and the ticket is not
        /// cancelled; nulls for any other ticket.
        /// </summary>
        internal static (string SteamId, string PersonaName) AuthenticateTicket(byte[] ticket)
        {
            var c = Current;
            var issued = Encoding.UTF8.GetBytes(c.steamId + ":" + c.personaName);
            if (!c.running || c.activeTickets.Count == 0 || ticket == null || !issued.AsSpan().SequenceEqual(ticket))
            {
                return (null, null);
            }
            return (c.steamId.ToString(), c.personaName);
        }

        /// <summary>A steady number from the name (FNV-1a), so one name keeps one id.</summary>
        private static ulong NameNumber(string name)
        {
            var hash = 2166136261u;
            foreach (var ch in name)
            {
                hash ^= ch;
                hash *= 16777619u;
            }
            return hash & 0x7fffffffu;
        }
    }
}
