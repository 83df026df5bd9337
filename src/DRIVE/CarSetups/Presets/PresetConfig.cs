/*
 * A player's car preset: one car setup in one class, its equipped parts, and a status record with
 * unlocked, purchased and selected flags and the equipped part ids. The status is stored in
 * PlayerPrefs as compressed JSON under a key built from the car name and class. The constructor
 * writes that save only when none exists, and Load reads it back and resolves part ids against the
 * runtime parts in GameResources. Purchase, Select and Equip change the status and save it, and
 * Equip also replaces the preview preset. Presets from leaderboard entries are rebuilt by
 * LoadFromRemote from JSON and a ';'-joined list of part ids.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Managers;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Inventory;
using DRIVE.PlayFab.Services.Leaderboards;
using DRIVE.PlayFab.Services.Replays;
using DRIVE.PlayFab.Utils;
using DRIVE.StoreSDKWrapper;
using DRIVE.StoreSDKWrapper.Core;
using UnityEngine;

namespace DRIVE.CarSetups.Presets
{
    [Serializable]
    public class PresetConfig
    {
        public string id;
        public ClassType classType;
        public string carSetupID;

        [Space] 
        public CarSetupDefinition carSetupDefinition;
        public List<CarPartDefinition> equippedParts;
        public CarStatusData Status => saveData;
        /// <summary>
        /// Backs Status. It is filled by the constructor, by Load or by the copy constructor, and
        /// written out by Save.
        /// </summary>
        private CarStatusData saveData;
        /// <summary>
        /// Example: carName "Rally" in class D with three part-type entries gives "Rally - D -
        /// CarParts: 3". The count is of part types in that class config, not of equipped parts.
        /// </summary>
        public string PresetTitle => $"{carSetupDefinition.carName} - {classType} - CarParts: {carSetupDefinition.classConfigs[classType].parts.Count}";

        public PresetConfig(CarSetupDefinition definition, ClassType type)
        {
            id = Utils.IDFactory.CreateDefinitionId();
            // The preset works on a clone of the definition asset rather than the asset itself.
            carSetupDefinition = UnityEngine.Object.Instantiate(definition);
            classType = type;
            carSetupID = definition.ID;
            equippedParts = new List<CarPartDefinition>();
            // Seeds the status from the class's initial status. Purchased is copied only when the
            // class also starts unlocked.
            if (carSetupDefinition.classConfigs[type].InitialStatus.isUnlocked)
            {
                saveData.isUnlocked = true;
                if (carSetupDefinition.classConfigs[type].InitialStatus.isPurchased)
                {
                    saveData.isPurchased = true;
                }
            }
            // Equips the first part of each non-empty part-type list as the default. Empty lists
            // get no slot.
            foreach (var partList in carSetupDefinition.classConfigs[classType].parts.Values.Where(partList => partList.Count > 0))
            {
                equippedParts.Add(partList[0]);
            }
            // Writes a save only when none exists under this car and class key, so an existing
            // save is not overwritten here. The constructor never reads that save back; Load does.
            if (!PlayerPrefs.HasKey(GetLocalSaveKey()))
            {
                Save();
            }
        }
        public PresetConfig(PresetConfig copy)
        {
            if (CarPresetsManager.Get.PreviewPreset == null)
                id = Utils.IDFactory.CreateDefinitionId();
            // The definition reference is shared with the copy, while the part list is a new list
            // holding the same part objects.
            carSetupDefinition = copy.carSetupDefinition;
            classType = copy.classType;
            carSetupID = copy.carSetupID;
            saveData = copy.saveData;
            equippedParts = new List<CarPartDefinition>(copy.equippedParts);
        }

        public static PresetConfig LoadFromRemote(PFEntryDetailsData detailsData)
        {
            try
            {
                // Unreadable JSON or a null Parts string throws and lands in the catch. A setup id
                // with no runtime match does not throw; it leaves carSetupDefinition null.
                var preset = detailsData.Preset.FromJson<PresetConfig>();
                preset.carSetupDefinition =
                    CarSetupsManager.Get.resources.RuntimeCarSetups.FirstOrDefault(c => c.ID == preset.carSetupID);
                // Part ids arrive joined by ';', the same format SaveReplay writes. Ids with no
                // runtime part are dropped, so "p1;gone;p2" yields two parts.
                var partIds = detailsData.Parts.Split(';');
                preset.equippedParts = partIds
                  .Select(partId => CarSetupsManager.Get.resources.RuntimeCarParts.FirstOrDefault(p => p.ID == partId))
                  .Where(part => part != null)
                  .ToList();
                return preset;
            }
            catch
            {
                Debug.LogError("Preset remote replay details data failed to load");
                // On failure the selected preset is returned in place of the remote one. When
                // logged in, the opponent replay's entry data is replaced with details built from
                // that preset.
                var selectedPreset = CarPresetsManager.Get.SelectedPreset;
                if (PFService.Get<AuthService>().IsLoggedIn)
                {
                    PFService.Get<ReplaysService>().opponentReplayData
                        .leaderboardEntryData.Data = new PFEntryDetailsData(selectedPreset, null);
                }
                return selectedPreset;
            }
        }

        public string CastToString()
        {
            return this.ToJson();
        }

        public void SaveReplay(string key)
        {
            // Example: key "42" stores the preset JSON under "replay-42" and the part ids, such as
            // "p1;p2", under "replay-42-parts".
            var jsonPreset = this.CastToString();
            PlayerPrefs.SetString("replay-" + key, jsonPreset);
            var partsString = string.Join(";", equippedParts.Select(p => p.ID));
            PlayerPrefs.SetString("replay-" + key + "-parts", partsString);
        }

        public void Select(bool isSelected = true, bool savePreset = true)
        {
            // Only the selected flag changes. With savePreset false the change stays unsaved until
            // a later Save.
            saveData.isSelected = isSelected;
            if (savePreset)
                Save();
        }

        public void Purchase(bool purchase = true, bool unlock = true, bool addToRemote = true)
        {
            // With addToRemote set, each call increments a class stat exactly once. The increment
            // happens here when this call first unlocks the preset, and otherwise in the block
            // after Save. Only classes D, A and S map to a stat; other classes increment nothing.
            var incrementStat = false;
            
            saveData.isPurchased = purchase;
            if (unlock && !saveData.isUnlocked && addToRemote)
            {
                incrementStat = true;
                
                switch (classType)
                {
                    case ClassType.D:
                        StoreManager.Get.IncrementStatValue(StatsConfigs.CarsUnlockedCL, 1);
                        break;
                    case ClassType.A:
                        StoreManager.Get.IncrementStatValue(StatsConfigs.CarsUnlockedRS, 1);
                        break;
                    case ClassType.S:
                        StoreManager.Get.IncrementStatValue(StatsConfigs.CarsUnlockedXR, 1);
                        break;
                }
            }
            
            // This is assigned after the check above, because that check needs the previous
            // unlocked state.
            saveData.isUnlocked = unlock;
            // Every equipped part is marked purchased along with the car, before the single Save.
            foreach (var part in equippedParts)
            {
                part.Purchase();
            }
            Save();
            
            if (addToRemote)
            {
                if (!incrementStat)
                {
                    switch (classType)
                    {
                        case ClassType.D:
                            StoreManager.Get.IncrementStatValue(StatsConfigs.CarsUnlockedCL, 1);
                            break;
                        case ClassType.A:
                            StoreManager.Get.IncrementStatValue(StatsConfigs.CarsUnlockedRS, 1);
                            break;
                        case ClassType.S:
                            StoreManager.Get.IncrementStatValue(StatsConfigs.CarsUnlockedXR, 1);
                            break;
                    }
                }
                
                // The stat increment above runs even when logged out; only the inventory purchase
                // batch requires a login.
                if (!PFService.Get<AuthService>().IsLoggedIn) return;

                PFService.Get<InventoryService>().AddToPurchaseBatch(this);
            }
        }

        public void Remove()
        {
            var presetKey = GetLocalSaveKey();
            PlayerPrefs.DeleteKey(presetKey);
        }
        public void Equip(CarPartDefinition carPartDefinition)
        {
            // The new part takes the slot that GetEquippedPartIndex returns for its part type.
            var index = GetEquippedPartIndex(carPartDefinition.carPartType);
            equippedParts[index] = carPartDefinition;
            // The preview preset is replaced by a copy of this preset, which holds its own list of
            // parts.
            CarPresetsManager.Get.PreviewPreset = new PresetConfig(this);
            Save();
        }

        private int GetEquippedPartIndex(CarPartType carPartType)
        {
            for (var i = 0; i < equippedParts.Count; i++)
            {
                if (equippedParts[i].carPartType == carPartType)
                {
                    return i;
                }
            }
            // Ne ar trebui sa ajunga aici !!!!
            return 0;
        }

        public CarSetupDefinition.PhysicsConfig GetPhysics()
        {
            var physicsConfigs = carSetupDefinition.GetPhysics(classType);
            return physicsConfigs;
        }
        public int GetPrice()
        {
            return carSetupDefinition.GetPrice(classType);
        }
        public List<CarPartDefinition> GetAvailableCarParts(CarPartTypeDefinition partType)
        {
            // Merges the part lists of every class config by part type, so each type collects its
            // parts from all classes. Example: Wheels [w1] in D and [w2] in A give [w1, w2] after
            // sorting by classType, when D sorts before A.
            var carParts = carSetupDefinition
                .classConfigs.SelectMany(c => c.Value.parts)
                .GroupBy(p => p.Key)
                .ToDictionary(group => group.Key, group => group.SelectMany(g => g.Value).ToList());

            if (carParts.TryGetValue(partType.carPartType, out var parts))
            {
                return parts
                    .OrderBy(p => p.classType)
                    .ToList();
            }

            // A part type absent from every class returns an empty list, not null.
            return new List<CarPartDefinition>();
        }

        /// <summary>
        /// Example: carName "Rally" in class D gives "rally-d". The constructor, Save, Load and
        /// Remove all use this key, and GetRemoteSaveKey builds the same string.
        /// </summary>
        public string GetLocalSaveKey() => $"{carSetupDefinition.carName.ToLower()}-{classType.ToString().ToLower()}";
        public string GetRemoteSaveKey() => $"{carSetupDefinition.carName.ToLower()}-{classType.ToString().ToLower()}";

        public void Save()
        {
            // Part ids are copied into the status before it is compressed, so the stored ids match
            // equippedParts at save time.
            var partIds = equippedParts.Select(p => p.ID).ToList();
            saveData.equippedPartsIds = partIds;
            var jsonStats = saveData.ToJsonCompress();
            PlayerPrefs.SetString(GetLocalSaveKey(), jsonStats);
        }

        public void Load()
        {
            var key = GetLocalSaveKey();
            if (!PlayerPrefs.HasKey(key))
            {
                // With no save yet, the initial status is used and equippedParts keeps its current
                // contents.
                saveData = carSetupDefinition.classConfigs[classType].InitialStatus;
                return;
            }
            try
            {
                var jsonStats = PlayerPrefs.GetString(key);
                saveData = jsonStats.FromJsonDecompress<CarStatusData>();
            }
            catch
            {
                // A save that cannot be read or decompressed falls back to the initial status
                // instead of throwing.
                saveData = carSetupDefinition.classConfigs[classType].InitialStatus;
            }
            
            // A save that is locked while the definition starts the class unlocked is thrown away
            // and reset to the initial status; an unlock gained since is kept.
            if (!saveData.isUnlocked && carSetupDefinition.classConfigs[classType].InitialStatus.isUnlocked)
            {
                saveData = carSetupDefinition.classConfigs[classType].InitialStatus;
            }

            // The saved part ids are matched against the runtime parts; ids with no match are
            // dropped, and a reset status keeps the default parts.
            if (saveData.equippedPartsIds != null)
                equippedParts = saveData.equippedPartsIds
                    .Select(partId => CarSetupsManager.Get.resources.RuntimeCarParts.FirstOrDefault(p => p.ID == partId))
                    .Where(part => part != null)
                    .ToList();
        }
    }
}
