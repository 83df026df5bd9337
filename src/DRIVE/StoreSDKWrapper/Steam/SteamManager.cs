using UnityEngine;
using System.Text;
using AOT;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using Steamworks;

namespace DRIVE.StoreSDKWrapper.Steam
{

    [DisallowMultipleComponent]
    public class SteamManager : MonoBehaviour
    {
        protected const uint SteamAppId = 0u;

        /// <summary>
        /// Outlives the instance, so a SteamManager created after a successful init throws in Awake
        /// instead of calling SteamAPI.Init again.
        /// </summary>
        protected static bool everInitialized;

        protected static SteamManager instance;
        /// <summary>
        /// Creates the manager on first access; AddComponent runs Awake immediately, so this access
        /// can quit the app or throw.
        /// </summary>
        protected static SteamManager Instance
        {
            get
            {
                if (instance != null) return instance;
                var obj = new GameObject("SteamManager");
                return obj.AddComponent<SteamManager>();
            }
        }
        public static bool Initialized => Instance.isInitialized;
        /// <summary>
        /// Checks initialization first so SteamUtils is never called before SteamAPI.Init succeeds.
        /// </summary>
        public static bool IsSteamdeck => Initialized && SteamUtils.IsSteamRunningOnSteamDeck();
        protected bool isInitialized;

        protected Steamworks.SteamAPIWarningMessageHook_t steamAPIWarningMessageHook;

        [MonoPInvokeCallback(typeof(Steamworks.SteamAPIWarningMessageHook_t))]
        protected static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
        {
            Debug.LogWarning(pchDebugText);
        }

        /// <summary>
        /// Clears statics at the start of play mode so sessions without a domain reload can
        /// initialize again.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void InitOnPlayMode()
        {
            everInitialized = false;
            instance = null;
        }

        /// <summary>
        /// Logs out of the PlayFab session whenever this component is disabled, including at
        /// application quit.
        /// </summary>
        private void OnDisable()
        {
            if (PFService.Get<AuthService>().IsLoggedIn)
            {
                PFService.Get<AuthService>().Logout();
            }
        }

        protected virtual void Awake()
        {
            // Only one instance of SteamManager at a time!
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;

            if (everInitialized)
            {
                // This is almost always an error.
                // The most common case where this happens is when SteamManager gets destroyed because of Application.Quit(),
                // and then some Steamworks code in some other OnDestroy gets called afterwards, creating a new SteamManager.
                // You should never call Steamworks functions in OnDestroy, always prefer OnDisable if possible.
                throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
            }

            // We want our SteamManager instance to persist across scenes.
            DontDestroyOnLoad(gameObject);

            // Version checks only log; initialization still goes ahead.
            if (!Packsize.Test())
            {
                Debug.LogError("[Steamworks.NET] Pack size Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
            }

            if (!DllCheck.Test())
            {
                Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
            }

            try
            {
                // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
                // Steam client and also launches this application.
                if (SteamAPI.RestartAppIfNecessary((AppId_t)SteamAppId))
                {
                    Debug.Log("[Steamworks.NET] Shutting down because RestartAppIfNecessary returned true. Steam will restart the application.");

                    Application.Quit();
                    // Returns with isInitialized false, so Update and OnDestroy make no Steam
                    // calls while quitting.
                    return;
                }
            }
            catch (System.DllNotFoundException e)
            { // We catch this exception here, as it will be the first occurrence of it.
                Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

                Application.Quit();
                return;
            }

            // Initialize the Steamworks.NET API
            // If this returns false then either Steam is not running, the user is not logged in, or the app ID isn't correct for this EXE.
            isInitialized = SteamAPI.Init();
            if (!isInitialized)
            {
                Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
                // everInitialized stays false here, so a later instance may try again.
                return;
            }
            everInitialized = true;
        }

        // This should only ever get called on first load and after an Assembly reload, You should never Disable the Steamworks Manager yourself.
        protected virtual void OnEnable()
        {
            if (instance == null)
            {
                instance = this;
            }

            // The warning hook is installed once per instance and only after a successful init.
            if (!isInitialized)
            {
                return;
            }

            if (steamAPIWarningMessageHook == null)
            {
                // Set up our callback to receive warning messages from Steam.
                // You must launch with "-debug_steamapi" in the launch args to receive warnings.
                steamAPIWarningMessageHook = new Steamworks.SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
                SteamClient.SetWarningMessageHook(steamAPIWarningMessageHook);
            }

        }

        protected virtual void OnDestroy()
        {
            // A duplicate destroyed in Awake ends up here and must not shut down the API the first
            // instance owns.
            if (instance != this)
            {
                return;
            }

            instance = null;

            if (!isInitialized)
            {
                return;
            }

            SteamAPI.Shutdown();
        }

        protected virtual void Update()
        {
            // Steam callbacks are delivered only from this per-frame call.
            if (!isInitialized)
            {
                return;
            }

            // Run Steam client callbacks
            SteamAPI.RunCallbacks();
        }
    }
}
