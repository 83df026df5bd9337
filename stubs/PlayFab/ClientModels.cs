// Stand-in for the PlayFab SDK's PlayFab.ClientModels: the request and result models of the
// client API calls the game makes (called members only), filled by the in-memory server.
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    // --- Sign-in ---

    /// <summary>Which parts of the player's account a login returns in InfoResultPayload.</summary>
    public partial class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetPlayerProfile;
        public bool GetPlayerStatistics;
        public bool GetUserInventory;
        public bool GetUserData;
        public bool GetTitleData;
        public bool GetUserVirtualCurrency;
    }

    public partial class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public PlayerProfileModel PlayerProfile;
        public Dictionary<string, UserDataRecord> UserData;
        public Dictionary<string, int> UserVirtualCurrency;
        public List<ItemInstance> UserInventory;
    }

    public partial class LoginWithSteamRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string SteamTicket;
    }

    public partial class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public string CustomId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public partial class LoginWithEmailAddressRequest : PlayFabRequestCommon
    {
        public string Email;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string Password;
    }

    public partial class LoginWithPlayFabRequest : PlayFabRequestCommon
    {
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string Password;
        public string Username;
    }

    public partial class LoginWithOpenIdConnectRequest : PlayFabRequestCommon
    {
        public string ConnectionId;
        public bool? CreateAccount;
        public string IdToken;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        public string TitleId;
    }

    public partial class LoginResult : PlayFabResultCommon
    {
        public PlayFabAuthenticationContext AuthenticationContext;
        public EntityTokenResponse EntityToken;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
        public bool NewlyCreated;
        public string PlayFabId;
    }

    public partial class EntityTokenResponse
    {
        public EntityKey Entity;
    }

    public partial class EntityKey
    {
        /// <summary>
        /// Only Id: the SDK's EntityKey also has a Type, which this stub leaves out, so an entity
        /// key here does not say what kind of entity it names.
        /// </summary>
        public string Id;
    }

    public partial class RegisterPlayFabUserRequest : PlayFabRequestCommon
    {
        public string DisplayName;
        public string Email;
        public string Password;
        public bool? RequireBothUsernameAndEmail;
        public string Username;
    }

    public partial class RegisterPlayFabUserResult : PlayFabResultCommon
    {
    }

    public partial class SendAccountRecoveryEmailRequest : PlayFabRequestCommon
    {
        public string Email;
        public string TitleId;
    }

    public partial class SendAccountRecoveryEmailResult : PlayFabResultCommon
    {
    }

    // --- Linking ---

    public partial class LinkCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? ForceLink;
    }

    public partial class LinkCustomIDResult : PlayFabResultCommon
    {
    }

    public partial class LinkSteamAccountRequest : PlayFabRequestCommon
    {
        public string SteamTicket;
    }

    public partial class LinkSteamAccountResult : PlayFabResultCommon
    {
    }

    // --- Account, profile, characters ---

    public partial class GetAccountInfoRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
    }

    public partial class GetAccountInfoResult : PlayFabResultCommon
    {
        public UserAccountInfo AccountInfo;
    }

    public partial class UserAccountInfo
    {
        public UserSteamInfo SteamInfo;
        public UserTitleInfo TitleInfo;
    }

    public partial class UserTitleInfo
    {
        public string DisplayName;
        public EntityKey TitlePlayerAccount;
    }

    public partial class UserSteamInfo
    {
        public string SteamName;
    }

    public partial class PlayerProfileModel
    {
        public string DisplayName;
    }

    public partial class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public partial class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
    }

    public partial class ListUsersCharactersRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
    }

    public partial class ListUsersCharactersResult : PlayFabResultCommon
    {
        public List<CharacterResult> Characters;
    }

    public partial class CharacterResult
    {
        public string CharacterId;
        public string CharacterType;
    }

    // --- User data ---

    public partial class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
    }

    public partial class UpdateUserDataResult : PlayFabResultCommon
    {
    }

    public partial class GetUserDataRequest : PlayFabRequestCommon
    {
    }

    public partial class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public partial class UserDataRecord
    {
        public string Value;
    }

    // --- Inventory and virtual currency ---

    public partial class ItemInstance
    {
        public string CatalogVersion;
        public string DisplayName;
        public string ItemClass;
        public string ItemId;
        public string ItemInstanceId;
    }

    public partial class AddUserVirtualCurrencyRequest : PlayFabRequestCommon
    {
        public int Amount;
        public string VirtualCurrency;
    }

    public partial class SubtractUserVirtualCurrencyRequest : PlayFabRequestCommon
    {
        public int Amount;
        public string VirtualCurrency;
    }

    public partial class ModifyUserVirtualCurrencyResult : PlayFabResultCommon
    {
        public int Balance;
    }

    // --- CloudScript ---

    public partial class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    public partial class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        /// <summary>
        /// What the function returned: the caller's TOut from the generic call, else the plain
        /// JSON value (Newtonsoft's JToken). Null when the function failed (see Error).
        /// </summary>
        public object FunctionResult;

        /// <summary>Set when the function itself failed; the call still succeeds, as on the service.</summary>
        public ScriptExecutionError Error;
    }

    public partial class ScriptExecutionError
    {
        public string Error;
        public string Message;
    }
}
