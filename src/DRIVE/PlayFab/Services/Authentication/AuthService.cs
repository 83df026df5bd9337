/*
 * Runs the game's login through Steam and reports success to listeners. As a PFService it is
 * reached through PFService.Get. Init must run before Login because Init creates the AuthAPI;
 * without it, Login throws a NullReferenceException, which its catch logs. Login tries Steam only
 * when SteamManager is initialized. It gets a session ticket, hex-encodes it, logs into PlayFab
 * with it and then cancels the ticket. On success it sets isLoggedViaPlayFab and raises
 * OnLoginEvent. Logout clears the SDK credentials and then runs OnLogout on every registered
 * service.
 */
using System;
using System.Text;
using Cysharp.Threading.Tasks;
using DRIVE.PlayFab.Core;
using DRIVE.StoreSDKWrapper.Steam;
using PlayFab.ClientModels;
using Steamworks;
using UnityEngine;
namespace DRIVE.PlayFab.Services.Authentication
{
    public class AuthService : PFService
    {
        /// <summary>
        /// Buffer for the raw Steam ticket. It is reallocated at 1024 bytes for each request and
        /// then trimmed to the real ticket size.
        /// </summary>
        private byte[] ticket = new byte[1024];

        /// <summary>
        /// Ticket handle, kept so Login can cancel the ticket once PlayFab has used it.
        /// </summary>
        private HAuthTicket hTicket;
        private string ticketString;
        private Callback<GetAuthSessionTicketResponse_t> authTicketSessionCallback;

        public bool IsLoggedIn => AuthAPI.IsLoggedIn;

        public bool isLoggedViaPlayFab = false;

        public event Action<LoginResult> OnLoginEvent;

        AuthAPI AuthAPI { get; set; }

        public override async UniTask Init()
        {
            await base.Init();
            AuthAPI = new AuthAPI();
        }

        public async UniTask Login()
        {
            LoginResult result = null;
            // Reset on every attempt, so the flag is true only when this attempt succeeded.
            isLoggedViaPlayFab = false;

            try
            {
                //Login with Steam.                
                if (SteamManager.Initialized)
                {
                    var steamTicket = GetSteamAuthTicket();
                    result = await AuthAPI.LoginWithSteam(steamTicket);
                    // Cancels the Steam ticket after the login call returns, whether that login
                    // succeeded or not.
                    SteamUser.CancelAuthTicket(hTicket);
                }

                if (result != null)
                {
                    isLoggedViaPlayFab = true;
                    LoginPostProcess(result);
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"[PF-AuthService] Login failed: {e.Message}");
            }
        }

        /// <summary>
        /// Get Steam auth ticket.
        /// </summary>
        private string GetSteamAuthTicket()
        {
            try
            {
                ticket = new byte[1024];
                SteamNetworkingIdentity identity = default;
                hTicket = SteamUser.GetAuthSessionTicket(ticket, ticket.Length, out uint ticketSize, ref identity);
                // Trims the buffer to the bytes Steam wrote. For example, a ticketSize of 240
                // leaves 240 bytes, which become a 480-character hex string.
                Array.Resize(ref ticket, (int)ticketSize);

                StringBuilder builder = new StringBuilder();
                foreach (byte b in ticket)
                {
                    // Writes two lowercase hex digits per byte, so 0x0A becomes "0a".
                    builder.AppendFormat("{0:x2}", b);
                }

                return builder.ToString();
            }
            catch (Exception e)
            {
                Debug.LogError($"[PF-AuthService] Error getting Steam auth ticket: {e.Message}");
                // On failure the empty string is still passed on to LoginWithSteam.
                return string.Empty;
            }
        }

        public void Logout()
        {
            AuthAPI?.Logout();
            // LogoutProcess walks the static service registry, including this service.
            LogoutProcess();
        }
        
        void LoginPostProcess(LoginResult loginResult)
        {
            if (loginResult == null)
            {
                Debug.LogError("[PF-AuthService] Couldn't login.");
                return;
            }

            try
            {
                Debug.Log("[PF-AuthService] Login successful.");
                // An exception from a subscriber is caught and logged, so it does not reach Login.
                OnLoginEvent?.Invoke(loginResult);
            }
            catch (Exception e)
            {
                Debug.LogError($"[PF-AuthService] Error invoking OnLoginEvent: {e.Message}");
            }
        }
    }
}
