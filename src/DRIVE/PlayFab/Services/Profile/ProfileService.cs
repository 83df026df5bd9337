/*
 * Holds the logged-in player's profile state and keeps it in step with PlayFab. Init subscribes to
 * the auth service's login event. Each successful login then fills the ids, display names, cached
 * user data and the soft currency from the login payload. OnLogout clears that state again. Later
 * calls reuse ProfileID from the last login, so they only make sense after a login has been
 * handled. Writes go through profileDataToUpdate and are followed by a fresh read that replaces
 * the cache.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.Utils;
using JetBrains.Annotations;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace DRIVE.PlayFab.Services.Profile
{
    public class ProfileService : PFService
    {
        /// <summary>
        /// Mirror of the player's PlayFab user data. It is replaced as a whole on login and after
        /// every update round trip.
        /// </summary>
        public Dictionary<string, UserDataRecord> cachedProfileData = new Dictionary<string, UserDataRecord>();
        /// <summary>
        /// Pending key/value pairs that TryUpdateUserData sends. The dictionary is not emptied
        /// after sending.
        /// </summary>
        public Dictionary<string, string> profileDataToUpdate = new();
        
        private ProfileAPI ProfileAPI { get; set; }

        public string ProfileID { get; private set; }

        public string DisplayName { get; private set; }
        /// <summary>
        /// Name stored on PlayFab's title profile, as opposed to DisplayName, which prefers the
        /// Steam name.
        /// </summary>
        public string PlayFabDisplayName { get; set; }
        public string EntityID { get; private set; }

        public PlayFabAuthenticationContext AuthenticationContext { get; private set; }

        /// <summary>
        /// The event subscription is made once here, so every later login reaches
        /// OnProfileLoggedIn. ProfileAPI must exist before the first login fires.
        /// </summary>
        public override async UniTask Init()
        {
            await base.Init();
            ProfileAPI = new ProfileAPI();
            Get<AuthService>().OnLoginEvent += OnProfileLoggedIn;
        }

        /// <summary>
        /// Uses ProfileID from the last login, so this is empty or stale before login or after
        /// logout.
        /// </summary>
        public async UniTask<GetAccountInfoResult> GetSelfAccountInfo()
        {
            return await GetProfileAccountInfo(ProfileID);
        }

        public async UniTask<ListUsersCharactersResult> GetUserStatIds()
        {
            return await ProfileAPI.GetUserStatIds(ProfileID);
        }

        public async UniTask<GetAccountInfoResult> GetProfileAccountInfo(string profileID)
        {
            return await ProfileAPI.GetUserAccountInfo(profileID);
        }

        /// <summary>
        /// Maps a PlayFab id to the title player account id found in the account info. It resolves
        /// to null if the request fails.
        /// </summary>
        private static async UniTask<string> GetTitleUserId(string playFabId)
        {
            var taskCompletionSource = new UniTaskCompletionSource<string>();
            PlayFabClientAPI.GetAccountInfo(
                                            new GetAccountInfoRequest
                                            {
                                                PlayFabId = playFabId
                                            },
                                            result =>
                                            {
                                                taskCompletionSource.TrySetResult(result.AccountInfo.TitleInfo.TitlePlayerAccount
                                                                           .Id);
                                            },
                                            error => { taskCompletionSource.TrySetResult(null); });
            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// Writes profileDataToUpdate, then reads all user data back and rebuilds the cache from
        /// it. If the read fails, data is null and ParseUserData keeps the old cache.
        /// </summary>
        public async void TryUpdateUserData()
        {
            var result = await ProfileAPI.UpdateUserData(profileDataToUpdate);
            var data = await ProfileAPI.GetUserData();
            ParseUserData(data?.Data);
        }

        /// <summary>
        /// Tries the requested name first. Only when setDefaultName is set and the failure code is
        /// NameNotAvailable or code 1234 does it retry with a generated name. It returns whether
        /// the last attempt succeeded and that attempt's error message, which is null on success.
        /// </summary>
        public async UniTask<(bool, string)> UpdateDisplayName(string targetDisplayName, bool setDefaultName = false)
        {
            bool succeeded;
            PlayFabError error;

            var result = await UpdateDisplayNameInternal(targetDisplayName);
            succeeded = result.Item1;
            error = result.Item2;

            // Check for specific error codes that indicate a display name is needed
            if (setDefaultName && !succeeded && (error?.Error == PlayFabErrorCode.NameNotAvailable ||
                                                 error?.Error == (PlayFabErrorCode)1234))
            {
                // The name uses the UTC day of month, hour, minute, second and millisecond. For
                // example, day 7 at 14:05:09.123 gives "Player07140509123".
                var defaultName = $"Player{System.DateTime.UtcNow:ddHHmmssfff}";
                result = await UpdateDisplayNameInternal(defaultName);
                succeeded = result.Item1;
                error = result.Item2;
            }

            return (succeeded, error?.ErrorMessage);
        }

        /// <summary>
        /// On success, also stores the name in PlayFabDisplayName. This means a successful rename
        /// is reflected locally without another fetch.
        /// </summary>
        private async UniTask<(bool, PlayFabError)> UpdateDisplayNameInternal(string targetDisplayName)
        {
            var taskCompletionSource = new UniTaskCompletionSource<(bool, PlayFabError)>();

            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest
                                                        {
                                                            DisplayName = targetDisplayName
                                                        },
                                                        _ =>
                                                        {
                                                            Debug.Log("[PF-AuthApi] DisplayName Set.");
                                                            PlayFabDisplayName = targetDisplayName;
                                                            taskCompletionSource.TrySetResult((true, null));
                                                        },
                                                        error =>
                                                        {
                                                            Debug.LogError("[PF-AuthAPI] Couldn't set DisplayName. " +
                                                                error.GenerateErrorReport());
                                                            taskCompletionSource.TrySetResult((false, error));
                                                        });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// A null payload leaves the cache untouched. Otherwise the cache is cleared first, so keys
        /// that are missing from the new data are removed.
        /// </summary>
        void ParseUserData(Dictionary<string, UserDataRecord> data)
        {
            if (data == null)
            {
                return;
            }

            cachedProfileData.Clear();
            foreach (var d in data)
            {
                cachedProfileData[d.Key] = d.Value;
            }
        }

        void ParseLoginResult(LoginResult result)
        {
            ProfileID = result.PlayFabId;
            EntityID = result.EntityToken.Entity.Id;
            AuthenticationContext = result.AuthenticationContext;
        }

        /// <summary>
        /// A Steam name wins over the title display name when Steam info is present. The profile
        /// model supplies PlayFabDisplayName.
        /// </summary>
        private void ParseAccountInfo(UserAccountInfo resultData, PlayerProfileModel profileModel)
        {
            DisplayName = resultData.SteamInfo != null
                ? resultData.SteamInfo.SteamName
                : resultData.TitleInfo.DisplayName;
            PlayFabDisplayName = profileModel.DisplayName;
        }

        /// <summary>
        /// Only the "SC" balance is forwarded to the economy manager. If the dictionary is null or
        /// has no such key, the economy state is not changed.
        /// </summary>
        void ParseCurrencies(Dictionary<string, int> currencies)
        {
            if (currencies == null)
            {
                return;
            }

            if (currencies.TryGetValue("SC", out var value))
            {
                MonoBehaviourSingleton<EconomyManager>.Get.LoadRemote(value);
            }
        }

        /// <summary>
        /// PlayFabDisplayName is not reset here and keeps the previous player's value.
        /// </summary>
        protected override void OnLogout()
        {
            cachedProfileData.Clear();
            ProfileID = string.Empty;
            DisplayName = string.Empty;
            EntityID = string.Empty;
            AuthenticationContext = null;
        }

        /// <summary>
        /// A null result is ignored. Otherwise InfoResultPayload is dereferenced, so the login
        /// request must have asked for that payload. The ids are set first, then names, user data
        /// and currency.
        /// </summary>
        private void OnProfileLoggedIn(LoginResult result)
        {
            if (result == null)
            {
                return;
            }

            ParseLoginResult(result);
            ParseAccountInfo(result.InfoResultPayload.AccountInfo, result.InfoResultPayload.PlayerProfile);
            ParseUserData(result.InfoResultPayload.UserData);
            ParseCurrencies(result.InfoResultPayload.UserVirtualCurrency);
        }
    }
}
