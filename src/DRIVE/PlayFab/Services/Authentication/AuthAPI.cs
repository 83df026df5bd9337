/*
 * Turns PlayFab's callback-based client calls into awaitable UniTask methods. Each method creates
 * a completion source, sends one request, and resolves the task from the success or error
 * callback. Failures never throw to the caller: they resolve to null, or to false for the recovery
 * email, so callers test the result instead of catching. Every login request asks for the same
 * combined player info through GetLoginRequestParams. Custom ID and Steam logins then set a
 * display name for new or unnamed accounts. Steam, Epic and GOG logins force-link this device's
 * unique ID as a custom ID once they succeed.
 */
using System;
using Cysharp.Threading.Tasks;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Profile;
using PlayFab;
using PlayFab.ClientModels;
using Steamworks;
using UnityEngine;

namespace DRIVE.PlayFab.Services.Authentication
{
    public class AuthAPI
    {
        /// <summary>
        /// Reads the PlayFab client SDK's own session state, so it is static and needs no AuthAPI
        /// instance.
        /// </summary>
        public static bool IsLoggedIn => PlayFabClientAPI.IsClientLoggedIn();
        
        /// <summary>
        /// https://api.playfab.com/documentation/client/method/RegisterPlayFabUser
        /// https://api.playfab.com/documentation/client/method/RegisterUsername
        /// Register new PlayFab account with mail and password
        /// Defaults
        /// RequireBothUsernameAndEmail = false
        /// DisplayName = username
        /// </summary>
        public async UniTask<RegisterPlayFabUserResult> RegisterWithMailAndPassword(string mail, string password, string displayName, string username)
        {
            // The completion source links the SDK's callbacks to the awaited task. Only the first
            // TrySet call takes effect.
            var taskCompletionSource = new UniTaskCompletionSource<RegisterPlayFabUserResult>();

            PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest
            {
                Email = mail,
                Password = password,
                DisplayName = displayName,
                Username = username,
                RequireBothUsernameAndEmail = false,
            },
            (result) =>
            {
                taskCompletionSource.TrySetResult(result);
            },
            (_) =>
            {
                // Error details are dropped here. A null result is the only sign of failure the
                // caller gets.
                taskCompletionSource.TrySetResult(null);
            });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// https://api.playfab.com/documentation/client/method/LoginWithEmailAddress
        /// Login with mail and password
        /// </summary>
        public async UniTask<LoginResult> LoginWithMailAndPassword(string mail, string password)
        {
            var taskCompletionSource = new UniTaskCompletionSource<LoginResult>();

            PlayFabClientAPI.LoginWithEmailAddress(new LoginWithEmailAddressRequest
            {
                Email = mail,
                Password = password,
                InfoRequestParameters = GetLoginRequestParams(),
            }, 
            (result) =>
            {
                taskCompletionSource.TrySetResult(result);
            },
            (_) =>
            {
                taskCompletionSource.TrySetResult(null);
            });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// https://api.playfab.com/documentation/client/method/LoginWithPlayFab
        /// Login with username and password
        /// </summary>
        public async UniTask<LoginResult> LoginWithUserNameAndPassword(string username, string password)
        {
            var taskCompletionSource = new UniTaskCompletionSource<LoginResult>();

            PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest
            {
                Username = username,
                Password = password,
                InfoRequestParameters = GetLoginRequestParams(),
            }, 
            (result) =>
            {
                taskCompletionSource.TrySetResult(result);
            },
            (_) =>
            {
                taskCompletionSource.TrySetResult(null);
            });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// Login using device unique ID
        /// </summary>
        public async UniTask<LoginResult> LoginWithDevice()
        {
            // The device's unique identifier is used as the custom ID. LoginWithCustomID sends
            // CreateAccount = true, so the first call from a device creates an account and later
            // calls log into that same account.
            var deviceId = SystemInfo.deviceUniqueIdentifier;
            return await LoginWithCustomID(deviceId);
        }

        /// <summary>
        /// https://api.playfab.com/documentation/client/method/LoginWithCustomID
        /// Login using custom ID
        /// </summary>
        public async UniTask<LoginResult> LoginWithCustomID(string id)
        {
            var taskCompletionSource = new UniTaskCompletionSource<LoginResult>();

            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest
            {
                CustomId = id,
                CreateAccount = true,
                InfoRequestParameters = GetLoginRequestParams()
            },
            (result) =>
            {
                // The result is set before the display-name work. The awaiting caller gets the
                // login even when naming fails.
                taskCompletionSource.TrySetResult(result);
                try
                {
                    // The profile is present because GetPlayerProfile is requested. If the payload
                    // or profile is null, the access throws and the catch below logs it.
                    if (result.NewlyCreated || result.InfoResultPayload.PlayerProfile.DisplayName.IsNullOrEmpty())
                    {
                        var date = DateTime.UtcNow;
                        // Builds the name from UTC day, hour, minute, second and millisecond. For
                        // example, the 14th at 09:05:03.042 gives "Player14090503042".
                        var displayName = $"Player{date:ddHHmmssfff}";
                        PFService.Get<ProfileService>().UpdateDisplayName(displayName, false);
                    }
                }
                catch
                {
                    Debug.LogError("[PF-AuthAPI] Couldn't set DisplayName.");
                }
            }, (_) =>
            {
                taskCompletionSource.TrySetResult(null);
            });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// https://api.playfab.com/documentation/client/method/LoginWithSteam
        /// Logs into PF with Steam account ticket as a tokenID. 
        /// </summary>
        public async UniTask<LoginResult> LoginWithSteam(string steamTicket)
        {
            var taskCompletionSource = new UniTaskCompletionSource<LoginResult>();

            PlayFabClientAPI.LoginWithSteam(new LoginWithSteamRequest
            {
                CreateAccount = true,
                InfoRequestParameters = GetLoginRequestParams(),
                SteamTicket = steamTicket
            }, 
            (result) =>
            {
                Debug.Log("[PF-AuthAPI] login via steam successful.");
                taskCompletionSource.TrySetResult(result);
                try
                {
                    if (result.NewlyCreated || result.InfoResultPayload.PlayerProfile.DisplayName.IsNullOrEmpty())
                    {
                        // The player's Steam persona name becomes the PlayFab display name.
                        var personaName = SteamFriends.GetPersonaName();
                        PFService.Get<ProfileService>().UpdateDisplayName(personaName, true);
                    }
                }
                catch
                {
                    Debug.LogError("[PF-AuthAPI] Couldn't set DisplayName.");
                }
            },
            (error) =>
            {
                Debug.LogError("[PF-AuthAPI] login via steam failed: " + error.GenerateErrorReport());
                taskCompletionSource.TrySetResult(null);
            });

            // Linking starts only after the login has finished and returned a non-null result, so
            // it runs in a logged-in session.
            var result = await taskCompletionSource.Task;

            if (result != null)
            {
                try
                {
                    var deviceID = SystemInfo.deviceUniqueIdentifier;

                    // ForceLink = true moves the device ID to this account even if another account
                    // already holds it. The call is not awaited and its callbacks are empty, so
                    // the login result is returned whatever the link outcome. The catch only sees
                    // exceptions thrown while the request is being sent.
                    PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest()
                    {
                        CustomId = deviceID,
                        ForceLink = true
                    }, 
                    (_) => { },
                    (_) => { });
                }
                catch
                {
                    Debug.LogError("[PF-AuthAPI] Couldn't link custom ID.");
                }
            }

            return result;
        }

        /// <summary>
        /// https://api.playfab.com/Documentation/Client/method/LoginWithOpenIdConnect
        /// Logs into PF with Epic account ticket as a tokenID. 
        /// </summary>
        public async UniTask<LoginResult> LoginWithEpic(string token)
        {
            var taskCompletionSource = new UniTaskCompletionSource<LoginResult>();

            // Logs in through the title's OpenID Connect connection named "EOS". CreateAccount =
            // true makes a new account for an unknown token.
            PlayFabClientAPI.LoginWithOpenIdConnect(new LoginWithOpenIdConnectRequest
            {
                CreateAccount = true,
                InfoRequestParameters = GetLoginRequestParams(),
                ConnectionId = "EOS",
                IdToken = token,
                TitleId = "YOUR_PLAYFAB_TITLE_ID"
            },
            (result) =>
            {
                Debug.Log("[PF-AuthAPI] login via epic successful.");
                taskCompletionSource.TrySetResult(result);
            },
            (error) =>
            {
                Debug.LogError("[PF-AuthAPI] login via epic failed: " + error.GenerateErrorReport());
                taskCompletionSource.TrySetResult(null);
            });

            var result = await taskCompletionSource.Task;

            if (result != null)
            {
                try
                {
                    var deviceID = SystemInfo.deviceUniqueIdentifier;
                    PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest()
                    {
                        CustomId = deviceID,
                        ForceLink = true
                    },
                    (_) => { },
                    (_) => { });
                }
                catch
                {
                    Debug.LogError("[PF-AuthAPI] Couldn't link custom ID.");
                }
            }

            return result;
        }

        /// <summary>
        /// Same flow as LoginWithEpic, including the device link afterwards. Only the connection ID
        /// and log text differ.
        /// </summary>
        public async UniTask<LoginResult> LoginWithGOG(string token)
        {
            var taskCompletionSource = new UniTaskCompletionSource<LoginResult>();

            PlayFabClientAPI.LoginWithOpenIdConnect(new LoginWithOpenIdConnectRequest
            {
                CreateAccount = true,
                InfoRequestParameters = GetLoginRequestParams(),
                ConnectionId = "GOG",
                IdToken = token,
                TitleId = "YOUR_PLAYFAB_TITLE_ID"
            },
            (result) =>
            {
                Debug.Log("[PF-AuthAPI] login via gog successful.");
                taskCompletionSource.TrySetResult(result);
            },
            (error) =>
            {
                Debug.LogError("[PF-AuthAPI] login via gog failed: " + error.GenerateErrorReport());
                taskCompletionSource.TrySetResult(null);
            });

            var result = await taskCompletionSource.Task;

            if (result != null)
            {
                try
                {
                    var deviceID = SystemInfo.deviceUniqueIdentifier;
                    PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest()
                    {
                        CustomId = deviceID,
                        ForceLink = true
                    },
                    (_) => { },
                    (_) => { });
                }
                catch
                {
                    Debug.LogError("[PF-AuthAPI] Couldn't link custom ID.");
                }
            }

            return result;
        }

        /// <summary>
        /// https://api.playfab.com/documentation/client/method/SendAccountRecoveryEmail
        /// Triggers password recovery email to be sent. 
        /// </summary>
        public async UniTask<bool> SendPasswordRecovery(string mail)
        {
            // Resolves true when PlayFab accepts the request and false on any error.
            var taskCompletionSource = new UniTaskCompletionSource<bool>();

            PlayFabClientAPI.SendAccountRecoveryEmail(new SendAccountRecoveryEmailRequest 
            { 
                Email = mail, 
                TitleId = PlayFabSettings.TitleId 
            }, 
            (result) => 
            {
                taskCompletionSource.TrySetResult(true);
            }, 
            (_) => 
            {
                taskCompletionSource.TrySetResult(false);
            });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// https://api.playfab.com/documentation/client/method/LinkSteamAccount
        /// Used to link Steam account when user was logged in with another method. 
        /// </summary>
        public async UniTask<LinkSteamAccountResult> LinkSteamAccount(string steamTicket)
        {
            // Adds a Steam login to the account that is already logged in. Resolves null on
            // failure.
            var taskCompletionSource = new UniTaskCompletionSource<LinkSteamAccountResult>();

            PlayFabClientAPI.LinkSteamAccount(new LinkSteamAccountRequest
            {
                SteamTicket = steamTicket
            }, 
            (result) =>
            {
                taskCompletionSource.TrySetResult(result);
            },
            (_) =>
            {
                taskCompletionSource.TrySetResult(null);
            });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// Logs player out discarding all credentials.
        /// </summary>
        public void Logout()
        {
            // Clears only the SDK's stored session. AuthService.Logout also calls the services'
            // logout hooks.
            PlayFabClientAPI.ForgetAllCredentials();
        }

        /// <summary>
        /// Login request setup.
        /// </summary>
        GetPlayerCombinedInfoRequestParams GetLoginRequestParams()
        {
            // The flags set here are what fill LoginResult.InfoResultPayload with account info,
            // profile, statistics, inventory, user and title data, and virtual currency. The
            // display-name checks above depend on the profile part.
            return new GetPlayerCombinedInfoRequestParams
            {
                GetUserAccountInfo = true,
                GetPlayerProfile = true,
                GetPlayerStatistics = true,
                GetUserInventory = true,
                GetUserData = true,
                GetTitleData = true,
                GetUserVirtualCurrency = true
            };
        }
    }
}
