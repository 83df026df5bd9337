/*
 * Keeps the game's list of car presets and tracks which one is selected and which one is being
 * previewed. Init empties the list and prepares each runtime car setup from CarSetupsManager, then
 * restores the selection from PlayerPrefs, then waits on a load of car part prefabs. Unlocking,
 * lookup and removal all match presets by the car setup definition's ID together with the class
 * type. SavePresets writes the list of local save keys, calls Save on each preset and stores the
 * selected key, and it also runs when the application quits.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Debug = UnityEngine.Debug;
using System;
using DRIVE.CarSetups.Core;

namespace DRIVE.Managers
{
    public class CarPresetsManager : MonoBehaviourSingleton<CarPresetsManager>
    {
        /// <summary>
        /// LoadPresets and RemoveAllPresets replace this list with a new one, so other code should
        /// read it through this field each time rather than keep a reference.
        /// </summary>
        public List<PresetConfig> presets = new();

        private const string PresetSaveKey = "presets";
        private const string SelectedPresetSaveKey = "selectedPreset";

        /// <summary>
        /// Last fallback in LoadSelectedPreset: its class A preset is selected when no saved,
        /// selected or unlocked preset exists.
        /// </summary>
        [SerializeField] private CarSetupDefinition firstUnlockedCarSetup;

        public PresetConfig SelectedPreset { get; set; }
        /// <summary>
        /// Set to a new PresetConfig built from SelectedPreset whenever a selection is restored, so
        /// it is a separate object from SelectedPreset.
        /// </summary>
        public PresetConfig PreviewPreset { get; set; }

        /// <summary>
        /// Order matters: the selection lookup searches presets, so LoadPresets must run first, and
        /// CarSetupsManager.Get.resources must already be assigned.
        /// </summary>
        public async UniTask Init()
        {
            LoadPresets();
            Debug.LogError("Presets loaded");
            LoadSelectedPreset();
            Debug.LogError("Selected Preset loaded");
            
            await InitCarPresets();
            Debug.LogError("Initiated Car Presets");
        }

        private void UnlockAllPresets(bool unlockOnRemote = false)
        {
            // Calls Purchase on every preset with the first two flags set and the third taken from
            // unlockOnRemote.
            foreach(var preset in presets)
            {
                preset.Purchase(true, true, unlockOnRemote);
            }
        }
        
        public void UnlockCar(CarSetupDefinition carSetupDefinition, ClassType classType)
        {
            Debug.LogError($"Unlock {carSetupDefinition.carName} {classType}");

            // Every preset for this car setup ID and class is purchased, not only the first match.
            foreach (var preset in presets.Where(p => p.carSetupDefinition.ID == carSetupDefinition.ID && p.classType == classType))
            {
                preset.Purchase(true, true, true); 
            }
        }
        
        public bool IsUnlocked(CarSetupDefinition carSetupDefinition, ClassType classType)
        {
            // True when at least one preset for this car ID and class reports unlocked; false also
            // when no such preset exists.
            var result = presets.FirstOrDefault(p => 
                p.carSetupDefinition.ID == carSetupDefinition.ID && p.classType == classType && p.Status.isUnlocked);
            
            return result != null;
        }
        
        public bool IsPurchasable(CarSetupDefinition carSetupDefinition, ClassType classType)
        {
            // Same matching as IsUnlocked, but checks IsPurchasable.
            var result = presets.FirstOrDefault(p => 
                p.carSetupDefinition.ID == carSetupDefinition.ID && p.classType == classType && p.Status.IsPurchasable);
            
            return result != null;
        }
        
        private void LoadPresets()
        {
            // Replacing the list before each runtime car setup runs Prepare drops presets from any
            // earlier load.
            presets = new List<PresetConfig>();

            foreach (var carSetup in CarSetupsManager.Get.resources.RuntimeCarSetups)
            {
                carSetup.Prepare();
            }
        }

        private void LoadSelectedPreset()
        {
            if (PlayerPrefs.HasKey(SelectedPresetSaveKey))
            {
                var presetSaveKey = PlayerPrefs.GetString(SelectedPresetSaveKey);
                
                // A saved key that no longer matches any preset's local save key falls through to
                // the defaults below.
                var selectedPreset = presets.FirstOrDefault(p => p.GetLocalSaveKey() == presetSaveKey);
                if (selectedPreset != null)
                {
                    SelectedPreset = selectedPreset;
                    SelectedPreset.Select(true, false);
                    PreviewPreset = new PresetConfig(SelectedPreset);
                    
                    return;
                }
            }

            // Fallback order: a preset already marked selected, then the first unlocked one, then
            // the class A preset of firstUnlockedCarSetup; First throws if even that last match is
            // missing.
            var defaultPreset = presets.FirstOrDefault(c => c.Status.isSelected);
            defaultPreset ??= presets.FirstOrDefault(c => c.Status.isUnlocked) ??
                              presets.First(c => c.classType == ClassType.A && c.carSetupID == firstUnlockedCarSetup.ID);
            
            SelectedPreset = defaultPreset;
            SelectedPreset.Select(true, false);
            PreviewPreset = new PresetConfig(SelectedPreset);
        }

        private void SavePresets()
        {
            // Stores the local save keys joined with semicolons, so keys p1 and p2 become "p1;p2".
            var saveKeys = String.Join(";", presets.Select(p => p.GetLocalSaveKey()));
            PlayerPrefs.SetString(PresetSaveKey, saveKeys);

            foreach (var preset in presets)
            {
                preset.Save();
            }

            // When there is no selection the selected key is not written, and any value stored
            // earlier stays in place.
            if (SelectedPreset != null)
            {
                PlayerPrefs.SetString(SelectedPresetSaveKey, SelectedPreset.GetLocalSaveKey());
            }
        }

        public void RemoveAllPresets()
        {
            foreach (var preset in presets)
            {
                preset.Remove();
            }

            // SelectedPreset is left as it is, so the SavePresets call below stores a key list
            // with no entries and, if a selection exists, writes its key back.
            presets = new List<PresetConfig>();
            
            PlayerPrefs.DeleteKey(PresetSaveKey);
            PlayerPrefs.DeleteKey(SelectedPresetSaveKey);

            SavePresets();
        }

        public PresetConfig GetPreset(CarSetupDefinition carSetup, ClassType classType)
        {
            return presets.FirstOrDefault(c => c.carSetupDefinition.ID == carSetup.ID && c.classType == classType);
        }
        
        public PresetConfig GetSelectedPreset(CarSetupDefinition carSetup)
        {
            // Only presets whose class config for their own class type is marked
            // availableInGameContent are considered.
            var presetForModel = presets.Where(p => p.carSetupDefinition.classConfigs[p.classType].availableInGameContent).ToList();
            
            // Priority for this car: selected, then purchased, then unlocked, then any; returns
            // null when the car has no preset in the filtered list.
            var preset = presetForModel.FirstOrDefault(c => c.carSetupDefinition.ID == carSetup.ID && c.Status.isSelected);
            if (preset != null)
                return preset;
            
            preset = presetForModel.FirstOrDefault(c => c.carSetupDefinition.ID == carSetup.ID && c.Status.isPurchased);
            if (preset != null)
                return preset;
            
            preset = presetForModel.FirstOrDefault(c => c.carSetupDefinition.ID == carSetup.ID && c.Status.isUnlocked);
            if (preset != null)
                return preset;
            
            return presetForModel.FirstOrDefault(c => c.carSetupDefinition.ID == carSetup.ID);
        }

        public void AddPreset(PresetConfig presetConfig)
        {
            // Guards against a null list before adding.
            presets ??= new List<PresetConfig>();
            presets.Add(presetConfig);
        }

        public void RemovePreset(PresetConfig presetConfig)
        {
            // Every preset sharing the id is removed and the key list is saved without it before
            // the passed instance's Remove runs.
            presets.RemoveAll(p => p.id == presetConfig.id);
            SavePresets();
            
            presetConfig.Remove();
        }

        private static async UniTask InitCarPresets()
        {
            // Loads every GameObject under the carPartPrefab key with a per-asset callback that
            // does nothing, waits for the whole load, then releases the handle, so this method
            // keeps no reference to the results.
            var handle = Addressables.LoadAssetsAsync<GameObject>("carPartPrefab", _ => { });
            await handle;
            Addressables.Release(handle);
        }

        private void OnApplicationQuit()
        {
            // Persists presets and the selection when the application quits.
            SavePresets();
        }
    }
}
