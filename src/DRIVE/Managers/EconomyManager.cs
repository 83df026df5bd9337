/*
 * Keeps the player's currency balance, persisting it to a compressed local save and, when signed
 * in, mirroring each change to PlayFab virtual currency. AddMoney updates the balance at once,
 * saves locally, then asks PlayFab to apply the same delta; the server's reply overwrites Money
 * and is saved again. The component also counts unscaled playtime and reports it to a store stat
 * once per minute.
 */
using System;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.SaveSystem;
using DRIVE.StoreSDKWrapper;
using DRIVE.StoreSDKWrapper.Core;
using DRIVE.Utils;
using UnityEngine;
using Cysharp.Threading.Tasks;

namespace DRIVE.Managers
{
    public class EconomyManager : MonoBehaviourSingleton<EconomyManager>
    {
        public int Money { get; private set; }

        [SerializeField]
        private List<int> quickRacePlacementRewards;

        [SerializeField]
        private List<int> careerPlacementRewards;

        private float secondsPlaytime;

        public async UniTask Init()
        {
            LoadLocal();

            secondsPlaytime = 0;
        }

        public int GetMoneyForPlacement(int placement, bool isPlayingCareer)
        {
            // Placement indexes the matching reward list, clamped to its range: with four career
            // rewards, placement 7 pays the last entry and -1 pays the first.
            return isPlayingCareer ? careerPlacementRewards[Mathf.Clamp(placement, 0, careerPlacementRewards.Count - 1)] : quickRacePlacementRewards[Mathf.Clamp(placement, 0, quickRacePlacementRewards.Count - 1)];
        }

        void Update()
        {
            // Unscaled time keeps counting while the game is paused or slowed; each full minute
            // adds 1 to the playtime stat and the leftover fraction is dropped.
            secondsPlaytime += Time.unscaledDeltaTime;
            if (secondsPlaytime >= 60)
            {
                StoreManager.Get.IncrementStatValue(StatsConfigs.TotalPlaytime, 1);
                secondsPlaytime = 0f;
            }
        }

        /// <summary>
        /// Gives the player money
        /// </summary>
        /// <param name="amount">Amount of money to give</param>
        public void AddMoney(int amount)
        {
            // Negative amounts spend money; the local value changes before any server reply, which
            // may later replace it.
            Money += amount;
            Save(amount);
        }

        public void LoadLocal()
        {
            int money;
            try
            {
                var service = new SaveLoadService();
                // A missing or unreadable save yields 0, and a negative stored value is raised to
                // 0 below.
                money = service.LoadCompressed<int>("economy-data", 0);
            }
            catch
            {
                money = 0;
            }

            Money = Mathf.Max(money, 0);
        }

        public void LoadRemote(int currency)
        {
            // The server balance replaces the local one outright and is written to the local save.
            Money = currency;
            SaveLocalData();
        }

        public void Save(int amount)
        {
            // The local save happens first, so the balance is stored even if the login check or
            // remote call throws.
            SaveLocalData();

            try
            {
                if (PFService.Get<AuthService>().IsLoggedIn)
                {
                    SaveRemoteData(amount);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"[PF-EconomyAPI] {ex.Message}");
            }
        }

        void SaveLocalData()
        {
            var service = new SaveLoadService();
            service.SaveCompressed(Money, "economy-data");
        }

        void SaveRemoteData(int amount)
        {
            // The sign picks the PlayFab call: -250 subtracts 250, while 0 and positive amounts go
            // through the add request.
            if (amount < 0)
            {
                PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest()
                {
                    Amount = Mathf.Abs(amount),
                    VirtualCurrency = "SC"
                }, result =>
                {
                    // PlayFab returns the resulting balance, which overwrites the local value and
                    // is saved.
                    Money = result.Balance;
                    SaveLocalData();
                }, error =>
                {
                    Debug.LogError($"[PF-EconomyAPI] {error.GenerateErrorReport()}");
                });
            }
            else
            {
                PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest()
                {
                    Amount = amount,
                    VirtualCurrency = "SC"
                }, result =>
                {
                    Money = result.Balance;
                    SaveLocalData();
                }, error =>
                {
                    Debug.LogError($"[PF-EconomyAPI] {error.GenerateErrorReport()}");
                });
            }
        }
    }
}
