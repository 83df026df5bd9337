// Stand-in for the PlayFab SDK's PlayFab.PlayFabClientAPI: each call goes to the in-memory server
// (PlayFab.StandIn.PlayFabBackend) and its answer reaches the result or error callback on the
// main thread a frame later, as the real SDK's responses do.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.StandIn;

namespace PlayFab
{
    public static partial class PlayFabClientAPI
    {
        /// <summary>True while the client holds a session from a login.</summary>
        public static bool IsClientLoggedIn()
        {
            return PlayFabSettings.staticPlayer.IsClientLoggedIn();
        }

        /// <summary>Drops the client's session (the player is logged out).</summary>
        public static void ForgetAllCredentials()
        {
            PlayFabBackend.ForgetAllCredentialsOfClient();
        }

        /// <summary>Runs a CloudScript function; FunctionResult is the function's JSON read into TOut.</summary>
        public static void ExecuteCloudScript<TOut>(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // Every call in this class drops customData and extraHeaders. The SDK differs: it
            // returns customData on the result and error objects and sends extraHeaders as HTTP
            // headers.
            PlayFabBackend.Answer("/Client/ExecuteCloudScript", () => PlayFabBackend.ExecuteCloudScript(request, typeof(TOut)),
                resultCallback, errorCallback);
        }

        /// <summary>Runs a CloudScript function; FunctionResult is the function's JSON (a Newtonsoft JToken).</summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/ExecuteCloudScript", () => PlayFabBackend.ExecuteCloudScript(request, null),
                resultCallback, errorCallback);
        }

        public static void LoginWithSteam(LoginWithSteamRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/LoginWithSteam", () => PlayFabBackend.LoginWithSteam(request), resultCallback, errorCallback);
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/LoginWithCustomID", () => PlayFabBackend.LoginWithCustomID(request), resultCallback, errorCallback);
        }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/LoginWithEmailAddress", () => PlayFabBackend.LoginWithEmailAddress(request), resultCallback, errorCallback);
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/LoginWithPlayFab", () => PlayFabBackend.LoginWithPlayFab(request), resultCallback, errorCallback);
        }

        public static void LoginWithOpenIdConnect(LoginWithOpenIdConnectRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/LoginWithOpenIdConnect", () => PlayFabBackend.LoginWithOpenIdConnect(request), resultCallback, errorCallback);
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/RegisterPlayFabUser", () => PlayFabBackend.RegisterPlayFabUser(request), resultCallback, errorCallback);
        }

        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/SendAccountRecoveryEmail", () => PlayFabBackend.SendAccountRecoveryEmail(request), resultCallback, errorCallback);
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/LinkCustomID", () => PlayFabBackend.LinkCustomID(request), resultCallback, errorCallback);
        }

        public static void LinkSteamAccount(LinkSteamAccountRequest request, Action<LinkSteamAccountResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/LinkSteamAccount", () => PlayFabBackend.LinkSteamAccount(request), resultCallback, errorCallback);
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/GetAccountInfo", () => PlayFabBackend.GetAccountInfo(request), resultCallback, errorCallback);
        }

        public static void GetAllUsersCharacters(ListUsersCharactersRequest request, Action<ListUsersCharactersResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/GetAllUsersCharacters", () => PlayFabBackend.GetAllUsersCharacters(request), resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/UpdateUserTitleDisplayName", () => PlayFabBackend.UpdateUserTitleDisplayName(request), resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/UpdateUserData", () => PlayFabBackend.UpdateUserData(request), resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/GetUserData", () => PlayFabBackend.GetUserData(request), resultCallback, errorCallback);
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/AddUserVirtualCurrency", () => PlayFabBackend.AddUserVirtualCurrency(request), resultCallback, errorCallback);
        }

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Client/SubtractUserVirtualCurrency", () => PlayFabBackend.SubtractUserVirtualCurrency(request), resultCallback, errorCallback);
        }
    }
}
