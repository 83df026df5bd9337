// Part of the PlayFab stand-in's in-memory server (see PlayFabBackend): the records it keeps,
// which tests may read, and seed where a member is settable.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.EconomyModels;

namespace PlayFab.StandIn
{
    /// <summary>A player account of the title.</summary>
    public partial class BackendAccount
    {
        public string PlayFabId { get; internal set; }
        /// <summary>The id of the account's title_player_account entity.</summary>
        public string EntityId { get; internal set; }
        public DateTime Created { get; internal set; }
        /// <summary>The title display name; the server keeps it unique among accounts.</summary>
        public string DisplayName { get; set; }

        public string CustomId { get; internal set; }
        public string SteamId { get; internal set; }
        public string SteamName { get; internal set; }
        public string Username { get; internal set; }
        public string Email { get; internal set; }
        public string OpenIdConnectionId { get; internal set; }
        public string OpenIdSubject { get; internal set; }
        internal string PasswordHash;

        /// <summary>The player's user data, key to value.</summary>
        public Dictionary<string, string> UserData { get; } = new Dictionary<string, string>();
        /// <summary>Balances by virtual currency code.</summary>
        public Dictionary<string, int> VirtualCurrency { get; } = new Dictionary<string, int>();
        public List<BackendCharacter> Characters { get; } = new List<BackendCharacter>();
        /// <summary>Item instances the player owns (the legacy inventory).</summary>
        public List<BackendItem> Inventory { get; } = new List<BackendItem>();

        /// <summary>The id of the player's character of that type, or null.</summary>
        public string CharacterIdOf(string characterType)
        {
            return Characters.FirstOrDefault(c => c.CharacterType == characterType)?.CharacterId;
        }
    }

    public partial class BackendCharacter
    {
        public string CharacterId { get; internal set; }
        public string CharacterType { get; internal set; }
    }

    public partial class BackendItem
    {
        public string ItemId { get; internal set; }
        public string ItemInstanceId { get; internal set; }
        public string ItemClass { get; internal set; }
    }

    /// <summary>
    /// One player's score on one leaderboard: a stat id ("biome.track.score") and track, for the
    /// class of the player's character that posted it. Lower scores (times) rank higher.
    /// </summary>
    public partial class BackendLeaderboardEntry
    {
        public string StatId { get; internal set; }
        public string TrackId { get; internal set; }
        public string ClassType { get; internal set; }
        public string CharacterId { get; internal set; }
        public string PlayFabId { get; internal set; }
        public int Score { get; internal set; }
        /// <summary>The details the player posted with the score (JSON), or null.</summary>
        public string DetailsJson { get; internal set; }
        public DateTime Updated { get; internal set; }
        internal long Sequence;
    }

    /// <summary>An Economy v2 catalog item: its draft and, once published, its published copy.</summary>
    public partial class BackendCatalogItem
    {
        public string Id { get; internal set; }
        /// <summary>The title_player_account entity id of the creator.</summary>
        public string CreatorEntityId { get; internal set; }
        public DateTime Created { get; internal set; }
        public DateTime LastModified { get; internal set; }
        public CatalogItem Draft { get; internal set; }
        public CatalogItem Published { get; internal set; }
    }

    /// <summary>A file upload address handed out by CreateUploadUrls.</summary>
    public partial class BackendUpload
    {
        public string Id { get; internal set; }
        public string FileName { get; internal set; }
        public string Url { get; internal set; }
        /// <summary>The local file the address points at; it exists once the bytes are PUT.</summary>
        public string FilePath { get; internal set; }
        public string CreatorEntityId { get; internal set; }
    }
}
