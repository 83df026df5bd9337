// The PlayFab stand-in's in-memory server: it plays the PlayFab service (title, accounts,
// sessions, display names, user data, virtual currency, characters, inventory, the game's
// CloudScript functions and their leaderboards, the Economy catalog and file uploads) for the
// run. PlayFabClientAPI and PlayFabEconomyAPI hand each call to it and answer a frame later.
// Tests start clean with Reset() and inspect or seed the server through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine.StandIn;

namespace PlayFab.StandIn
{
    /// <summary>
    /// The in-memory PlayFab server. Everything it answers comes from what the game (or a test)
    /// sent it; nothing is kept after the process ends.
    /// </summary>
    public static partial class PlayFabBackend
    {
        public const string TitlePlayerAccountType = "title_player_account";

        /// <summary>
        /// The character types every new account gets: the game's car classes, lowercased, one
        /// character (and so one leaderboard identity) per class.
        /// </summary>
        public static readonly IReadOnlyList<string> NewAccountCharacterTypes = new[] { "d", "a", "s" };

        private static readonly object sync = new object();
        private static readonly List<BackendAccount> accounts = new List<BackendAccount>();
        private static readonly Dictionary<string, BackendAccount> sessionsByTicket = new Dictionary<string, BackendAccount>();
        private static readonly Dictionary<string, BackendAccount> sessionsByEntityToken = new Dictionary<string, BackendAccount>();
        private static System.Random random;
        private static DateTime lastTime;
        private static string uploadFolder;

        static PlayFabBackend()
        {
            AppDomain.CurrentDomain.ProcessExit += (_, _) => DeleteUploadFolder();
            Reset();
        }

        /// <summary>The title's id; logins made for another title fail.</summary>
        public static string TitleId { get; set; }

        /// <summary>Every account of the title, in creation order.</summary>
        public static IReadOnlyList<BackendAccount> Accounts => accounts;

        /// <summary>The account of the client's current session, or null while logged out.</summary>
        public static BackendAccount CurrentAccount
        {
            get
            {
                lock (sync)
                {
                    var ticket = PlayFabSettings.staticPlayer.ClientSessionTicket;
                    return ticket != null && sessionsByTicket.TryGetValue(ticket, out var account) ? account : null;
                }
            }
        }

        /// <summary>
        /// Turns a Steam session ticket (hex, as the game sends it) into the Steam user it stands
        /// for, as Steam's web API does for the real service. Unset, Steam's stand-in answers
        /// (Steamworks.StandIn.SteamClientStandIn): the user and name of a live ticket of its
        /// client; any other ticket is refused. A resolver that gives no Steam id refuses it.
        /// </summary>
        public static Func<string, (string SteamId, string SteamName)> SteamTicketResolver { get; set; }

        /// <summary>
        /// Forgets everything: accounts, sessions, leaderboards, the catalog, uploads (their folder
        /// is deleted), the Steam resolver; the client is logged out and the title id set back.
        /// </summary>
        public static void Reset()
        {
            lock (sync)
            {
                accounts.Clear();
                sessionsByTicket.Clear();
                sessionsByEntityToken.Clear();
                leaderboard.Clear();
                catalogItems.Clear();
                uploads.Clear();
                leaderboardSequence = 0;
                random = new System.Random(1);
                lastTime = DateTime.MinValue;
                TitleId = "LOCAL";
                SteamTicketResolver = null;
                DeleteUploadFolder();
                PlayFabSettings.TitleId = null;
                PlayFabSettings.staticPlayer.ForgetAllCredentials();
            }
        }

        /// <summary>
        /// Makes an account as a first login would (with its "d", "a" and "s" characters), for
        /// tests that need other players. A given display name must be free.
        /// </summary>
        public static BackendAccount CreateAccount(string customId = null, string displayName = null)
        {
            lock (sync)
            {
                if (customId != null && accounts.Any(a => a.CustomId == customId))
                {
                    throw new InvalidOperationException($"Custom id '{customId}' already has an account.");
                }
                if (displayName != null && IsDisplayNameTaken(displayName, null))
                {
                    throw new InvalidOperationException($"Display name '{displayName}' is taken.");
                }
                var account = NewAccount();
                account.CustomId = customId;
                account.DisplayName = displayName;
                return account;
            }
        }

        public static BackendAccount FindAccount(string playFabId)
        {
            lock (sync) return accounts.FirstOrDefault(a => a.PlayFabId == playFabId);
        }

        // --- Shared by the parts of the server ---

        /// <summary>
        /// Runs one call on the server now and hands its answer to the callback a frame later, on
        /// the loop's thread, as the real SDK delivers responses.
        /// </summary>
        internal static void Answer<TResult>(string apiEndpoint, Func<TResult> call, Action<TResult> resultCallback,
            Action<PlayFabError> errorCallback)
        {
            TResult result = default;
            PlayFabError error = null;
            lock (sync)
            {
                try
                {
                    result = call();
                }
                catch (BackendFailure failure)
                {
                    error = new PlayFabError(apiEndpoint, failure.Code, failure.Message);
                }
            }

            if (error == null)
            {
                EngineLoop.NextFrame(() => resultCallback?.Invoke(result));
            }
            else
            {
                EngineLoop.NextFrame(() => errorCallback?.Invoke(error));
            }
        }

        /// <summary>A refusal by the server, which becomes the PlayFabError of the call.</summary>
        internal sealed class BackendFailure : Exception
        {
            public readonly PlayFabErrorCode Code;

            public BackendFailure(PlayFabErrorCode code, string message) : base(message)
            {
                Code = code;
            }
        }

        internal static BackendFailure Fail(PlayFabErrorCode code, string message) => new BackendFailure(code, message);

        /// <summary>The account of the client's session; fails when the client is not logged in.</summary>
        private static BackendAccount RequireSession()
        {
            var ticket = PlayFabSettings.staticPlayer.ClientSessionTicket;
            if (string.IsNullOrEmpty(ticket) || !sessionsByTicket.TryGetValue(ticket, out var account))
            {
                throw Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            }
            return account;
        }

        /// <summary>The account of the client's entity token; fails when there is none.</summary>
        private static BackendAccount RequireEntity()
        {
            var token = PlayFabSettings.staticPlayer.EntityToken;
            if (string.IsNullOrEmpty(token) || !sessionsByEntityToken.TryGetValue(token, out var account))
            {
                throw Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in with an entity token to call this method");
            }
            return account;
        }

        private static BackendAccount NewAccount()
        {
            var account = new BackendAccount
            {
                PlayFabId = NewHexId(),
                EntityId = NewHexId(),
                Created = Now(),
            };
            foreach (var type in NewAccountCharacterTypes)
            {
                account.Characters.Add(new BackendCharacter { CharacterId = NewHexId(), CharacterType = type });
            }
            accounts.Add(account);
            return account;
        }

        private static bool IsDisplayNameTaken(string displayName, BackendAccount except)
        {
            return accounts.Any(a => a != except && string.Equals(a.DisplayName, displayName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>16 upper-case hex digits, the form of PlayFab's ids.</summary>
        private static string NewHexId()
        {
            var bytes = new byte[8];
            random.NextBytes(bytes);
            return Convert.ToHexString(bytes);
        }

        private static string NewGuid()
        {
            var bytes = new byte[16];
            random.NextBytes(bytes);
            return new Guid(bytes).ToString();
        }

        /// <summary>The server's clock: the real time, made strictly increasing.</summary>
        private static DateTime Now()
        {
            var now = DateTime.UtcNow;
            if (now <= lastTime)
            {
                now = lastTime.AddTicks(1);
            }
            lastTime = now;
            return now;
        }

        private static string HashPassword(string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
        }

        /// <summary>A deep copy through JSON, so that the game's copies and the server's stay apart.</summary>
        private static T Clone<T>(T value)
        {
            return value == null ? default : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value), JsonSettings);
        }

        /// <summary>Text stays text: no date guessing when JSON is read back.</summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
        };

        /// <summary>The run's folder for uploaded files (under the system's temporary folder).</summary>
        public static string UploadFolder
        {
            get
            {
                lock (sync)
                {
                    if (uploadFolder == null)
                    {
                        uploadFolder = Path.Combine(Path.GetTempPath(), "playfab-standin-" + Guid.NewGuid().ToString("N"));
                        Directory.CreateDirectory(uploadFolder);
                    }
                    return uploadFolder;
                }
            }
        }

        private static void DeleteUploadFolder()
        {
            var folder = uploadFolder;
            uploadFolder = null;
            try
            {
                if (folder != null && Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
