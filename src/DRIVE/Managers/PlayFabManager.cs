/*
 * Starts the PlayFab service layer when the singleton instance initializes, and flushes pending
 * inventory changes when the app pauses or loses focus. Services are fetched from PFService and
 * initialized in a fixed order, then login begins and IsInitialized turns true; the pause and
 * focus handlers do nothing until that point.
 */
using Cysharp.Threading.Tasks;

using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Inventory;
using DRIVE.PlayFab.Services.Profile;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.Utils;
using Newtonsoft.Json;
using System;
using UnityEngine;

using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.PlayFab.Services.Cache;
using DRIVE.PlayFab.Services.Authentication;
using PlayFab;
using PlayFab.ClientModels;

namespace DRIVE.Managers
{
    public sealed class PlayFabManager : MonoBehaviourSingleton<PlayFabManager>
    {
        private InventoryService inventoryService;
        private CacheService cacheService;
        private AuthService authService;
        private ProfileService profileService;
        private LeaderboardsService leaderboardsService;
        private ReplaysService replaysService;

        public bool IsInitialized { get; private set; }

        protected override void OnInitializeInstance()
        {
            base.OnInitializeInstance();

            // The singleton's OnEnable clears what Awake set, so the next Get initializes this
            // instance again: the services start and log in once.
            if (authService == null) InitializeServices();
        }

        /// <summary>
        /// Being async void, this cannot be awaited, so callers check IsInitialized to know when
        /// setup has finished.
        /// </summary>
        private async void InitializeServices()
        {
            authService = PFService.Get<AuthService>();
            inventoryService = PFService.Get<InventoryService>();
            replaysService = PFService.Get<ReplaysService>();
            cacheService = PFService.Get<CacheService>();
            profileService = PFService.Get<ProfileService>();
            leaderboardsService = PFService.Get<LeaderboardsService>();

            // Auth, profile, replays and leaderboards start together and must all complete before
            // inventory, then cache, initialize one after the other.
            var authServiceTask = authService.Init();
            var profileServiceTask = profileService.Init();
            var replaysServiceTask = replaysService.Init();
            var leaderboardsServiceTask = leaderboardsService.Init();

            await UniTask.WhenAll(authServiceTask, profileServiceTask, replaysServiceTask, leaderboardsServiceTask);

            await inventoryService.Init();
            await cacheService.Init();

            // Login is started only after every service has initialized; the flag is set right
            // after this call returns.
            authService.Login();

            IsInitialized = true;
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Pausing sends the queued inventory batch so changes made before suspension are not
            // held back.
            if (pauseStatus && IsInitialized && inventoryService != null)
            {
                inventoryService.SendBatch();
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // Losing focus sends the same batch, guarded by the same readiness checks as the pause
            // handler.
            if (!hasFocus && IsInitialized && inventoryService != null)
            {
                inventoryService.SendBatch();
            }
        }
    }
}
