// Part of the PlayFab stand-in's in-memory server (see PlayFabBackend): the title's CloudScript,
// the functions the game calls with ExecuteCloudScript, computed over the server's memory:
// leaderboards per stat id, track and car class (upload, reads, a better or a random entry) and
// the unlocks of car parts and setups into the player's inventory.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.StandIn
{
    public static partial class PlayFabBackend
    {
        public const string CarPartItemClass = "car-part";
        public const string CarSetupItemClass = "car-setup";
        private const int MaxLeaderboardResults = 100;

        private static readonly List<BackendLeaderboardEntry> leaderboard = new List<BackendLeaderboardEntry>();
        private static long leaderboardSequence;

        private static readonly Dictionary<string, Func<BackendAccount, JObject, JToken>> cloudScriptFunctions =
            new Dictionary<string, Func<BackendAccount, JObject, JToken>>
            {
                ["uploadLeaderboardData"] = UploadLeaderboardData,
                ["getTrackLeaderboardData"] = GetTrackLeaderboardData,
                ["getBetterSingleTrackLeaderboardData"] = GetBetterSingleTrackLeaderboardData,
                ["getRandomTrackLeaderboardData"] = GetRandomTrackLeaderboardData,
                ["unlockCarParts"] = (account, args) => Unlock(account, args, CarPartItemClass),
                ["unlockCarSetups"] = (account, args) => Unlock(account, args, CarSetupItemClass),
            };

        /// <summary>Every posted score, in posting order.</summary>
        public static IReadOnlyList<BackendLeaderboardEntry> LeaderboardEntries => leaderboard;

        /// <summary>
        /// Posts a score for a player's character of that class, as uploadLeaderboardData does
        /// (kept only when better than the character's current one); for tests seeding others.
        /// </summary>
        public static BackendLeaderboardEntry PostScore(string playFabId, string classType, string statId, string trackId,
            int score, string detailsJson = null)
        {
            lock (sync)
            {
                var account = FindAccount(playFabId) ?? throw new InvalidOperationException($"No account {playFabId}");
                var character = account.Characters.FirstOrDefault(c => c.CharacterType == classType)
                                ?? throw new InvalidOperationException($"Account {playFabId} has no character of type {classType}");
                return PostScore(account, character, statId, trackId, score, detailsJson).Entry;
            }
        }

        /// <summary>
        /// Runs the named function. A function that fails still answers the call, with Error set,
        /// as the service does; an unknown function too. The result is the function's JSON, or
        /// that JSON read into resultType.
        /// </summary>
        internal static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest request, Type resultType)
        {
            var account = RequireSession();
            if (string.IsNullOrEmpty(request.FunctionName))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "FunctionName is required");
            }

            var result = new ExecuteCloudScriptResult();
            if (!cloudScriptFunctions.TryGetValue(request.FunctionName, out var function))
            {
                result.Error = new ScriptExecutionError
                {
                    Error = "CloudScriptNotFound",
                    Message = $"No function named {request.FunctionName} was found to execute",
                };
                return result;
            }

            JToken output;
            try
            {
                output = function(account, ArgumentsOf(request.FunctionParameter));
            }
            catch (ScriptFailure failure)
            {
                result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = failure.Message };
                return result;
            }

            if (output == null || output.Type == JTokenType.Null)
            {
                result.FunctionResult = null;
            }
            else if (resultType == null)
            {
                result.FunctionResult = output.DeepClone();
            }
            else
            {
                try
                {
                    result.FunctionResult = output.ToObject(resultType);
                }
                catch (JsonException)
                {
                    // The JSON does not fit the caller's type: the caller gets no result.
                    result.FunctionResult = null;
                }
            }
            return result;
        }

        /// <summary>An error thrown inside a CloudScript function.</summary>
        private sealed class ScriptFailure : Exception
        {
            public ScriptFailure(string message) : base(message)
            {
            }
        }

        private static JObject ArgumentsOf(object parameter)
        {
            if (parameter == null)
            {
                return new JObject();
            }
            var token = parameter as JToken
                        ?? (parameter is string text ? ParseJson(text) : JToken.FromObject(parameter));
            return token as JObject ?? throw new ScriptFailure("FunctionParameter must be an object");
        }

        private static JToken ParseJson(string text)
        {
            try
            {
                return JsonConvert.DeserializeObject<JToken>(text, JsonSettings);
            }
            catch (JsonException e)
            {
                throw new ScriptFailure("Invalid JSON: " + e.Message);
            }
        }

        private static string StringArgument(JObject args, string name, bool required)
        {
            var token = args[name];
            if (token == null || token.Type == JTokenType.Null)
            {
                return required ? throw new ScriptFailure($"{name} is required") : null;
            }
            if (token.Type != JTokenType.String)
            {
                throw new ScriptFailure($"{name} must be a string");
            }
            var value = (string)token;
            return required && value.Length == 0 ? throw new ScriptFailure($"{name} is required") : value;
        }

        private static int IntArgument(JObject args, string name, int? fallback)
        {
            var token = args[name];
            if (token == null || token.Type == JTokenType.Null)
            {
                return fallback ?? throw new ScriptFailure($"{name} is required");
            }
            if (token.Type != JTokenType.Integer)
            {
                throw new ScriptFailure($"{name} must be an integer");
            }
            return (int)token;
        }

        // --- Leaderboards ---

        /// <summary>
        /// uploadLeaderboardData {targetCharacterId, targetStatId, reportScore, targetTrackId,
        /// targetDetailsData (JSON)}: posts the score of the caller's character on the stat's
        /// leaderboard for the character's class; kept only when lower (faster) than the one
        /// there. Answers {Updated, Score, Position} of the character's entry.
        /// </summary>
        private static JToken UploadLeaderboardData(BackendAccount account, JObject args)
        {
            var characterId = StringArgument(args, "targetCharacterId", true);
            var statId = StringArgument(args, "targetStatId", true);
            var trackId = StringArgument(args, "targetTrackId", false);
            var score = IntArgument(args, "reportScore", null);
            var details = StringArgument(args, "targetDetailsData", false);
            if (!string.IsNullOrEmpty(details) && !(ParseJson(details) is JObject))
            {
                throw new ScriptFailure("targetDetailsData must be a JSON object");
            }
            var character = account.Characters.FirstOrDefault(c => c.CharacterId == characterId)
                            ?? throw new ScriptFailure($"CharacterNotFound: {characterId} is not a character of this player");

            var (entry, updated) = PostScore(account, character, statId, trackId, score, string.IsNullOrEmpty(details) ? null : details);
            var board = Board(entry.StatId, entry.TrackId, entry.ClassType);
            return new JObject
            {
                ["Updated"] = updated,
                ["Score"] = entry.Score,
                ["Position"] = board.IndexOf(entry) + 1,
            };
        }

        /// <summary>
        /// getTrackLeaderboardData {targetStatId, targetTrackId, targetCarClass, maxResults,
        /// targetStartPosition}: the class's entries on that leaderboard, best (lowest) score
        /// first, from the start position (0 is the top), at most maxResults (up to 100); each with
        /// its 1-based Position.
        /// </summary>
        private static JToken GetTrackLeaderboardData(BackendAccount account, JObject args)
        {
            var statId = StringArgument(args, "targetStatId", true);
            var trackId = StringArgument(args, "targetTrackId", false);
            var classType = StringArgument(args, "targetCarClass", true);
            var maxResults = Math.Min(IntArgument(args, "maxResults", 10), MaxLeaderboardResults);
            var start = Math.Max(0, IntArgument(args, "targetStartPosition", 0));

            var board = Board(statId, trackId, classType);
            var page = new JArray();
            for (var i = start; i < board.Count && i < start + maxResults; i++)
            {
                page.Add(EntryJson(board[i], i + 1));
            }
            return page;
        }

        /// <summary>
        /// getBetterSingleTrackLeaderboardData {targetStatId, targetTrackId, targetCarClassId,
        /// targetCharacterId}: the character's own entry and the one ranked just above it. With no
        /// entry of its own, the last entry of the board (any time beats none); at the top, its
        /// own entry only. Best first.
        /// </summary>
        private static JToken GetBetterSingleTrackLeaderboardData(BackendAccount account, JObject args)
        {
            var statId = StringArgument(args, "targetStatId", true);
            var trackId = StringArgument(args, "targetTrackId", false);
            var classType = StringArgument(args, "targetCarClassId", true);
            var characterId = StringArgument(args, "targetCharacterId", false);

            var board = Board(statId, trackId, classType);
            var own = characterId == null ? -1 : board.FindIndex(e => e.CharacterId == characterId);
            var result = new JArray();
            if (own < 0)
            {
                if (board.Count > 0)
                {
                    result.Add(EntryJson(board[board.Count - 1], board.Count));
                }
                return result;
            }
            if (own > 0)
            {
                result.Add(EntryJson(board[own - 1], own));
            }
            result.Add(EntryJson(board[own], own + 1));
            return result;
        }

        /// <summary>
        /// getRandomTrackLeaderboardData {targetStatId, targetTrackId, targetCarClassId,
        /// targetCharacterId}: one entry of the board picked at random, not the character's own;
        /// null when there is none.
        /// </summary>
        private static JToken GetRandomTrackLeaderboardData(BackendAccount account, JObject args)
        {
            var statId = StringArgument(args, "targetStatId", true);
            var trackId = StringArgument(args, "targetTrackId", false);
            var classType = StringArgument(args, "targetCarClassId", true);
            var characterId = StringArgument(args, "targetCharacterId", false);

            var board = Board(statId, trackId, classType);
            var others = Enumerable.Range(0, board.Count).Where(i => board[i].CharacterId != characterId).ToList();
            if (others.Count == 0)
            {
                return JValue.CreateNull();
            }
            var pick = others[random.Next(others.Count)];
            return EntryJson(board[pick], pick + 1);
        }

        private static (BackendLeaderboardEntry Entry, bool Updated) PostScore(BackendAccount account, BackendCharacter character,
            string statId, string trackId, int score, string detailsJson)
        {
            var entry = leaderboard.FirstOrDefault(e => e.StatId == statId && e.TrackId == trackId && e.CharacterId == character.CharacterId);
            if (entry == null)
            {
                entry = new BackendLeaderboardEntry
                {
                    StatId = statId,
                    TrackId = trackId,
                    ClassType = character.CharacterType,
                    CharacterId = character.CharacterId,
                    PlayFabId = account.PlayFabId,
                };
                leaderboard.Add(entry);
            }
            else if (score >= entry.Score)
            {
                return (entry, false);
            }
            entry.Score = score;
            entry.DetailsJson = detailsJson;
            entry.Updated = Now();
            entry.Sequence = ++leaderboardSequence;
            return (entry, true);
        }

        private static List<BackendLeaderboardEntry> Board(string statId, string trackId, string classType)
        {
            return leaderboard
                .Where(e => e.StatId == statId && (trackId == null || e.TrackId == trackId)
                                               && string.Equals(e.ClassType, classType, StringComparison.OrdinalIgnoreCase))
                .OrderBy(e => e.Score)
                .ThenBy(e => e.Sequence)
                .ToList();
        }

        /// <summary>
        /// An entry as the functions answer it: the player, their current display name, the
        /// character id (StatId), the class, the position, the score and the posted details.
        /// </summary>
        private static JObject EntryJson(BackendLeaderboardEntry entry, int position)
        {
            return new JObject
            {
                ["PlayerId"] = entry.PlayFabId,
                ["PlayerName"] = FindAccount(entry.PlayFabId)?.DisplayName,
                ["StatId"] = entry.CharacterId,
                ["ClassType"] = entry.ClassType,
                ["Position"] = position,
                ["Score"] = entry.Score,
                ["Data"] = entry.DetailsJson == null ? JValue.CreateNull() : ParseJson(entry.DetailsJson),
            };
        }

        // --- Unlocks ---

        /// <summary>
        /// unlockCarParts / unlockCarSetups {ids}: grants each id to the caller's inventory as an
        /// item of the class ("car-part" / "car-setup"), once (an owned item is answered as it
        /// is). Answers one {Result, ItemId, ItemInstanceId, ItemClass} per id; Result false where
        /// the id is empty.
        /// </summary>
        private static JToken Unlock(BackendAccount account, JObject args, string itemClass)
        {
            if (!(args["ids"] is JArray ids))
            {
                throw new ScriptFailure("ids must be an array of item ids");
            }
            var result = new JArray();
            foreach (var token in ids)
            {
                var itemId = token.Type == JTokenType.String ? (string)token : null;
                if (string.IsNullOrEmpty(itemId))
                {
                    result.Add(new JObject { ["Result"] = false, ["ItemId"] = itemId });
                    continue;
                }

                var item = account.Inventory.FirstOrDefault(i => i.ItemId == itemId && i.ItemClass == itemClass);
                if (item == null)
                {
                    item = new BackendItem
                    {
                        ItemId = itemId,
                        ItemInstanceId = NewHexId(),
                        ItemClass = itemClass,
                    };
                    account.Inventory.Add(item);
                }
                result.Add(new JObject
                {
                    ["Result"] = true,
                    ["ItemId"] = item.ItemId,
                    ["ItemInstanceId"] = item.ItemInstanceId,
                    ["ItemClass"] = item.ItemClass,
                });
            }
            return result;
        }
    }
}
