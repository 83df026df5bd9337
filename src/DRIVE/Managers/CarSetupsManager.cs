/*
 * Defines typed Addressables references for car part types, car parts and car setups, each of
 * which checks whether its asset is available through AddressableManager. CarSetupsManager's Init
 * prepares every runtime car setup, collects the car part type definitions whose references are
 * available, and then loads saved state for runtime car parts and for the presets held by
 * CarPresetsManager. LoadRemoteInventory later applies remote inventory dictionaries keyed by
 * remote save keys, purchasing the parts and presets found there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.PlayFab;
using DRIVE.PlayFab.Services.Inventory;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Object = UnityEngine.Object;

namespace DRIVE.Managers
{
    [Serializable]
    public class AssetReferenceCarPartType : AssetReferenceT<CarPartTypeDefinition>
    {
        public AssetReferenceCarPartType(string guid) : base(guid) { }
        
        /// <summary>
        /// Delegates to AddressableManager with this reference; the three reference classes differ
        /// only in asset type.
        /// </summary>
        public async UniTask<bool> IsAvailable()
        {
            return await AddressableManager.IsAssetAvailable<CarPartTypeDefinition>(this);
        }
    }
    
    [Serializable]
    public class AssetReferenceCarPart : AssetReferenceT<CarPartDefinition>
    {
        public AssetReferenceCarPart(string guid) : base(guid) { }
        
        public async UniTask<bool> IsAvailable()
        {
            return await AddressableManager.IsAssetAvailable<CarPartDefinition>(this);
        }
    }
    
    [Serializable]
    public class AssetReferenceCarSetup : AssetReferenceT<CarSetupDefinition>
    {
        public AssetReferenceCarSetup(string guid) : base(guid) { }
        
        public async UniTask<bool> IsAvailable()
        {
            return await AddressableManager.IsAssetAvailable<CarSetupDefinition>(this);
        }
    }

    public class CarSetupsManager : MonoBehaviourSingleton<CarSetupsManager>
    {
        /// <summary>
        /// Filled by Init from the carPartTypeRefs that report available, so it starts empty at
        /// runtime and is hidden from the inspector.
        /// </summary>
        [HideInInspector]
        public List<CarPartTypeDefinition> carPartTypes = new();

        public List<AssetReferenceCarPartType> carPartTypeRefs = new();

        public GameResources resources;

        public async UniTask Init()
        {
            // Prepare runs synchronously inside Select and each lambda returns a completed task,
            // so WhenAll finishes once every setup has been prepared.
            await UniTask.WhenAll(resources.RuntimeCarSetups.Select(carSetup =>
            {
                carSetup.Prepare();
                return UniTask.CompletedTask;
            }));
            
            // Availability checks run concurrently, so carPartTypes fills in completion order
            // rather than reference order; unavailable references are skipped and the returned
            // flags are not used.
            await UniTask.WhenAll(carPartTypeRefs.Select(async UniTask<bool> (carPartTypeRef) =>
            {
                var isAvailable = await carPartTypeRef.IsAvailable();
                if (!isAvailable)
                    return false;

                // The as cast adds null if the loaded asset is not a CarPartTypeDefinition.
                carPartTypes.Add(carPartTypeRef.Asset as CarPartTypeDefinition);
                return true;
            }));
            
            LoadLocalInventory();
        }

        private void LoadLocalInventory()
        {
            foreach (var part in resources.RuntimeCarParts)
            {
                part.Load();
            }

            // Loads whatever presets CarPresetsManager holds at this point, so the presets list
            // must already be built.
            foreach (var preset in CarPresetsManager.Get.presets)
            {
                preset.Load();
            }
        }

        public void LoadRemoteInventory(Dictionary<string, PFItem> carPartsInventory, Dictionary<string, PFItem> carSetupsInventory)
        {
            // A part is purchased when its remote key is present and it is not both unlocked and
            // purchased: an unlocked part that is not purchased is loaded, while a part that is
            // unlocked and purchased is skipped.
            var availablePartsToLoad = resources.RuntimeCarParts.Where(part => carPartsInventory.ContainsKey(part.GetRemoteSaveKey()) && (!part.IsUnlocked || !part.IsPurchased));
            foreach (var part in availablePartsToLoad)
            {
                part.Purchase(true, true, false);
            }
            
            // Presets only need to be unpurchased; the last Purchase flag is false in both loops.
            var presetsToLoad = CarPresetsManager.Get.presets.Where(preset =>
                carSetupsInventory.ContainsKey(preset.GetRemoteSaveKey()) && !preset.Status.isPurchased);
            foreach (var preset in presetsToLoad)
            {
                preset.Purchase(true, true, false);
            }
        }
        
        /// <summary>
        /// D maps to CL, A maps to RS, and every other value maps to XR.
        /// </summary>
        public string ClassTypeToString(ClassType classType)
        {
            return classType switch
            {
                ClassType.D => "CL",
                ClassType.A => "RS",
                _ => "XR",
            };
        }
    }
}
