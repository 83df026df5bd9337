/*
 * Describes one purchasable car part as a ScriptableObject asset and keeps its unlock and purchase
 * status, which is stored in PlayerPrefs as JSON under the lowercased asset name. The status flags
 * are combined with the preview preset from CarPresetsManager to decide whether the part can be
 * bought or equipped. Purchase always saves locally and, when the player is logged in, also queues
 * the part for a remote inventory batch. The Editor-prefixed methods go through the runtime part
 * with the same asset name, so both objects end up with the same status. GetPrefabInstances
 * instantiates the part's prefabs through Addressables, loading four corner prefabs for wheels.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Inventory;
using DRIVE.PlayFab.Utils;
using DRIVE.Rally.Car;
using DRIVE.Utils;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using IDFactory = DRIVE.Utils.IDFactory;

namespace DRIVE.CarSetups.Definitions
{
    [CreateAssetMenu(fileName = nameof(CarPartDefinition), menuName = "#DRIVE/CarSetup/Car Part")]
    public class CarPartDefinition : ScriptableObject
    {
        [SerializeField]
        private CarSetupDefinition carSetup;

        [SerializeField]
        private string id = IDFactory.CreateDefinitionId();

        public string ID => id;
        
        [Space]
        public string partName;
        public string description;
        public int price;
        public Sprite brandIcon;
        public Sprite brandIconColor;
        public CarPartType carPartType;
        public ClassType classType;

        /// <summary>
        /// Holds the unlock and purchase flags. Load, EditorPurchase and EditorLoad fill it, and
        /// Save writes it.
        /// </summary>
        private StatusData saveData;

       public bool IsUnlocked => saveData.isUnlocked;

        public bool IsPurchased => saveData.isPurchased;

        /// <summary>
        /// Requires the part to be unlocked and its class to be no higher than the preview preset's
        /// class in ClassType order; purchase is not checked.
        /// </summary>
        public bool IsEquippable => saveData.isUnlocked && !(classType > CarPresetsManager.Get.PreviewPreset.classType);

        public bool IsPurchasable => !saveData.isPurchased && IsUnlocked;

        public bool IsEquipped => CarPresetsManager.Get.PreviewPreset.equippedParts.Contains(this);

        public CarSetupDefinition CarSetup
        {
            get => carSetup;
            set => carSetup = value;
        }

        private void CheckForUniqueID()
        {
        }
        
        public async UniTask<List<GameObject>> GetPrefabInstances(Transform parent = null)
        {
            List<GameObject> returnList = new List<GameObject>();
            if (carPartType == CarPartType.Wheels)
            {
                string[] wheelPostfixes = new[] { "FL", "FR", "RL", "RR" };
                // Inserts a corner tag before the trailing number that follows '-Wheels' and an
                // optional suffix. For example, 'Car-Wheels-Sport-01' becomes
                // 'Car-Wheels-Sport-FL-01' and 'Car-Wheels-02' becomes 'Car-Wheels-FL-02'. A name
                // that does not match is left unchanged.
                string pattern         = @"(?<=-Wheels)(-\w+)?-(\d+)$";
            
                foreach (string postfix in wheelPostfixes)
                {
                    string replacement = "$1-" + postfix + "-$2";
                    string substitute  = Regex.Replace(name, pattern, replacement);
                
                    // Each corner is awaited in turn, so the list order is FL, FR, RL, RR. Unlike
                    // the single-prefab branch, no InvalidKeyException is caught here.
                    returnList.Add(await Addressables.InstantiateAsync($"Assets/Data/Addressables/Cars/{carSetup.carName}/Prefabs/{substitute}.prefab", parent));
                }
            }
            else
            {
                try
                {
                    returnList.Add(await Addressables.InstantiateAsync($"Assets/Data/Addressables/Cars/{carSetup.carName}/Prefabs/{name}.prefab", parent));
                }
                catch (InvalidKeyException e)
                {
                    Debug.LogError($"Assets/Data/Addressables/Cars/{carSetup.carName}/Prefabs/{name}.prefab");
                    Debug.LogError(e);
                }
            }
            
            return returnList;
        }

        public string GetLocalSaveKey()
        {
            // The local and remote keys are the same lowercased name, which also matches the
            // ItemId that PFCatalogItem builds for this part.
            return name.ToLower() ?? "";
        }

        public string GetRemoteSaveKey()
        {
            return name.ToLower() ?? "";
        }

        public void EditorPurchase(bool purchase = true, bool unlock = true)
        {
            // Finds the runtime part with the same asset name; if there is none, nothing happens.
            CarPartDefinition realReferralPart = CarSetupsManager.Get.resources.RuntimeCarParts.FirstOrDefault(p => p.name.Equals(name));

            if (realReferralPart != null)
            {
                // With addToRemote false, only the local save is written. This asset then takes
                // the runtime part's status.
                realReferralPart.Purchase(purchase, unlock, false);
                saveData = realReferralPart.saveData;
            }
        }

        public void Purchase(bool purchase = true, bool unlock = true, bool addToRemote = true)
        {
            saveData.isPurchased = purchase;
            saveData.isUnlocked = unlock;

            // The local save happens regardless of login state; only the remote batch depends on
            // it.
            Save();

            if (addToRemote)
            {
                if (!PFService.Get<AuthService>().IsLoggedIn)
                    return;
        
                PFService.Get<InventoryService>().AddToPurchaseBatch(this);
            }
        }

        private void FindParentCarSetup()
        {
        }

        private void ForceFindParentCarSetup()
        {
        }

        public void EditorSave()
        {
            // This asset's status is written first so that the runtime part, which shares the key
            // by name, reloads the new value. In the reverse order it would read the old one.
            Save();
            CarPartDefinition realReferralPart = CarSetupsManager.Get.resources.RuntimeCarParts.FirstOrDefault(p => p.name.Equals(name));

            if (realReferralPart != null)
            {
                realReferralPart.Load();
            }
        }

        public void Save()
        {
            var serializedData = JsonPlugin.ToJson(saveData);
            PlayerPrefs.SetString(GetLocalSaveKey(), serializedData);
        }

        public void EditorLoad()
        {
            CarPartDefinition realReferralPart = CarSetupsManager.Get.resources.RuntimeCarParts.FirstOrDefault(p => p.name.Equals(name));
            
            if (realReferralPart != null)
            {
                realReferralPart.Load();
                saveData = realReferralPart.saveData;            
            }
        }
        
        public void Load()
        {
            // If no entry is saved, saveData keeps whatever it already holds.
            if (!PlayerPrefs.HasKey(GetLocalSaveKey()))
                return;

            var serializedData = PlayerPrefs.GetString(GetLocalSaveKey());
            saveData = JsonPlugin.FromJson<StatusData>(serializedData);
        }
    }
}
