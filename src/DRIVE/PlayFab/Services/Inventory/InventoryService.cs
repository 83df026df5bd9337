/*
 * Tracks which car parts and car setups the player owns on PlayFab, and queues new purchases so
 * unlock requests go out in batches. On login, the inventory in the login payload is split by item
 * class into two dictionaries keyed by item id. These are handed to CarSetupsManager once the
 * managers have finished initialising. Each purchase adds a save key to a per-type list, which is
 * sent through InventoryAPI when it reaches its batch size; SendBatch flushes whatever remains.
 * Logout clears both owned-item dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.Metagame;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Profile;
using PlayFab.ClientModels;
using Sirenix.Utilities;
using UnityEngine;

namespace DRIVE.PlayFab.Services.Inventory
{
    [Serializable]
    public struct CarStatusData
    {
        public bool isUnlocked;
        public bool isPurchased;
        public bool isSelected;
        [HideInInspector] public List<string> equippedPartsIds;

        /// <summary>
        /// A purchased car that is not selected is equippable. An unlocked car that is not
        /// purchased is purchasable, and a purchased car is never purchasable.
        /// </summary>
        public bool IsEquippable => !isSelected && isPurchased;
        public bool IsPurchasable => !isPurchased && isUnlocked;
    }

    public class InventoryService : PFService
    {
        /// <summary>
        /// Save keys not yet sent to the backend, emptied after each send.
        /// </summary>
        private readonly List<string> carPartsPurchaseBatch = new List<string>();

        private readonly List<string> carSetupsPurchaseBatch = new List<string>();

        private AuthService Auth { get; set; }
        private ProfileService Profile { get; set; }
        private InventoryAPI InventoryAPI { get; set; }

        public Dictionary<string, PFItem> CarPartsInventoryCache { get; private set; }
        public Dictionary<string, PFItem> CarSetupsInventoryCache { get; private set; }

        public override async UniTask Init()
        {
            InventoryAPI = new InventoryAPI();
            Auth = Get<AuthService>();
            Profile = Get<ProfileService>();
            CarPartsInventoryCache = new Dictionary<string, PFItem>();
            CarSetupsInventoryCache = new Dictionary<string, PFItem>();

            // Inventory arrives with the login result, so both dictionaries stay empty until a
            // login event fires.
            Auth.OnLoginEvent += OnLoginSuccess;
        }

        protected override void OnLogout()
        {
            CarPartsInventoryCache.Clear();
            CarSetupsInventoryCache.Clear();
        }


        public async UniTask UnlockCarPartsOnRemote(List<string> ids)
        {
            // A null result from the API (a failed request) becomes an empty list, so
            // HandleUnlockResult logs it as a total failure.
            List<PFItem> result = await InventoryAPI.UnlockCarParts(ids) ?? new List<PFItem>();
            HandleUnlockResult(result, "car part");
        }

        public async UniTask UnlockCarSetupsOnRemote(List<string> ids)
        {
            List<PFItem> result = await InventoryAPI.UnlockCarSetups(ids) ?? new List<PFItem>();
            HandleUnlockResult(result, "car setup");
        }

        private void HandleUnlockResult(List<PFItem> result, string itemType)
        {
            if (result.Count == 0)
            {
                Debug.LogError($"[InventoryService] Couldn't unlock {itemType}s on PlayFab.");
                return;
            }

            // Items whose Result is false are logged one by one. The closing log still reports
            // result.Count, which includes them.
            var failed = result.FindAll(r => r.Result == false);

            failed.ForEach(r =>
            {
                Debug.LogError(
                    $"[InventoryService] Couldn't unlock {itemType} of ID {r.ItemId}. The ItemID might not be available on the backend.");
            });

            Debug.Log($"[InventoryService] Successfully unlocked [{result.Count}] {itemType}s on remote.");
        }

        public async void AddToPurchaseBatch(CarPartDefinition definition)
        {
            // Parts already present in the remote inventory cache are not queued again. Parts are
            // sent in groups of 20.
            if (CarPartsInventoryCache.ContainsKey(definition.GetRemoteSaveKey())) return;
            await AddToPurchaseBatch(carPartsPurchaseBatch, definition.GetRemoteSaveKey(), UnlockCarPartsOnRemote, 20);
        }

        public async void AddToPurchaseBatch(PresetConfig presetConfig)
        {
            // A batch size of 1 sends each setup as soon as it is added.
            if (CarSetupsInventoryCache.ContainsKey(presetConfig.GetRemoteSaveKey())) return;
            await AddToPurchaseBatch(carSetupsPurchaseBatch, presetConfig.GetRemoteSaveKey(),
                UnlockCarSetupsOnRemote, 1);
        }

        public async UniTask AddToPurchaseBatch(List<string> purchaseBatch, string saveKey,
            Func<List<string>, UniTask> unlockAction, int batchSize)
        {
            purchaseBatch.Add(saveKey);

            // Example with batchSize 20: adding the 19th key returns here, and adding the 20th
            // invokes unlockAction with all 20 keys.
            if (purchaseBatch.Count < batchSize)
            {
                return;
            }

            await unlockAction.Invoke(purchaseBatch);

            // The same list instance is passed to unlockAction and then emptied here for reuse.
            purchaseBatch.Clear();
        }

        private void SendCarPartsPurchaseBatch()
        {
            if (carPartsPurchaseBatch.IsNullOrEmpty())
            {
                return;
            }

            UnlockCarPartsOnRemote(carPartsPurchaseBatch);
            carPartsPurchaseBatch.Clear();
        }

        private void SendCarSetupsPurchaseBatch()
        {
            if (carSetupsPurchaseBatch.IsNullOrEmpty())
            {
                return;
            }
            
            UnlockCarSetupsOnRemote(carSetupsPurchaseBatch);
            carSetupsPurchaseBatch.Clear();
        }

        private void OnLoginSuccess(LoginResult result)
        {
            ParseInventory(result?.InfoResultPayload?.UserInventory);
        }

        private async void ParseInventory(List<ItemInstance> items)
        {
            // Grouping by ItemId keeps only the first instance of each id, so several instances of
            // one item do not make ToDictionary throw on a duplicate key.
            CarPartsInventoryCache = items.Where(item => item.ItemClass == "car-part").GroupBy(item => item.ItemId)
                .ToDictionary(group => group.Key, group => new PFItem(group.First()));
            CarSetupsInventoryCache = items.Where(item => item.ItemClass == "car-setup").GroupBy(item => item.ItemId)
                .ToDictionary(group => group.Key, group => new PFItem(group.First()));

            // Login can complete before the managers exist, so the handoff waits, checking once
            // per Update, until MetaFlow reports them initialised.
            await UniTask.WaitUntil(() => MetaFlow.ManagersInitialized, PlayerLoopTiming.Update);

            CarSetupsManager.Get.LoadRemoteInventory(CarPartsInventoryCache, CarSetupsInventoryCache);
        }

        /// <summary>
        /// Sends any batches that have not yet reached their size threshold.
        /// </summary>
        public void SendBatch()
        {
            SendCarPartsPurchaseBatch();
            SendCarSetupsPurchaseBatch();
        }
    }

    public class PFItem
    {
        public bool Result;
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string DisplayName;
        public string CatalogVersion;

        /// <summary>
        /// Result is not copied from the instance and stays false. HandleUnlockResult reads it only
        /// on items returned by the unlock calls.
        /// </summary>
        public PFItem(ItemInstance instance)
        {
            ItemId = instance.ItemId;
            ItemInstanceId = instance.ItemInstanceId;
            ItemClass = instance.ItemClass;
            DisplayName = instance.DisplayName;
            CatalogVersion = instance.CatalogVersion;
        }

        public PFItem()
        {
        }
    }
}
