/*
 * Defines one car as an Odin-serialized ScriptableObject. It holds display data and a per-class
 * dictionary of ClassConfig with physics, parts and price, plus helpers that build Addressables
 * paths under Assets/Data/Addressables/Cars/{carName}/Prefabs/. Prepare registers a preset with
 * CarPresetsManager for each class that has a config, has no preset yet and is flagged for in-game
 * content. The prefab helpers instantiate the shared body and glass, and the class-specific
 * interior and cover, checking the locators first where a prefab may be missing. The nested
 * PFCatalog types turn car parts into PlayFab catalog entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions.Physics;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.PlayFab.Services.Inventory;
using DRIVE.Rally.Camera;
using DRIVE.Rally.Car;
using DRIVE.Utils;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;
using Debug = UnityEngine.Debug;
using IDFactory = DRIVE.Utils.IDFactory;

namespace DRIVE.CarSetups.Definitions
{
    [CreateAssetMenu(fileName = nameof(CarSetupDefinition), menuName = "#DRIVE/CarSetup/Car Setup")]
    public class CarSetupDefinition : SerializedScriptableObject
    {
        [Serializable]
        public class PFCatalog
        {            
            public string CatalogVersion;
            public List<PFCatalogItem> Catalog = new();
            public List<object> DropTables = new();
            
            public PFCatalog(string name)
            {
                CatalogVersion = name;
            }

            /// <summary>
            /// Stamps the catalog's version onto each item as it is added, so every item carries
            /// the version it was added under.
            /// </summary>
            public void Add(PFCatalogItem catalogItem)
            {
                catalogItem.CatalogVersion = CatalogVersion;
            
                Catalog.Add(catalogItem);
            }
        }

        [Serializable]
        public class PFCatalogItem
        {
            public string ItemId;
            
            public string CatalogVersion;

            public string DisplayName;

            public string ItemClass;
            
            /// <summary>
            /// ItemId is the lowercased asset name, the same string CarPartDefinition uses as its
            /// save keys, and every part gets the item class 'car-part'.
            /// </summary>
            public PFCatalogItem(CarPartDefinition definition)
            {
                ItemId = definition.name.ToLower() ?? "";

                DisplayName = definition.name ?? "";
                
                ItemClass = "car-part";
            }

            public PFCatalogItem(string itemId, string displayName, string itemClass)
            {
                ItemId = itemId;
                DisplayName = displayName;
                ItemClass = itemClass;
            }
        }

        /// <summary>
        /// Groups the physics and camera setups one class of the car needs; GetPhysics returns it.
        /// </summary>
        public struct PhysicsConfig
        {
            public CarPhysicsSetup carPhysicsSetup;
            public GearboxSetup gearboxSetup;
            public WheelAxleSetup frontWheelAxleSetup;
            public WheelAxleSetup rearWheelAxleSetup;
            public CameraSetup cameraSetup;
        }

        [SerializeField]
        private string id;

        public string ID => id;
        public int index;
        public bool availableInGame;

        [Space]
        public string carName;
        public string description;
        public Sprite icon;
        public Sprite iconColor;
        public Material carCommonMaterial;
        public GameObject coverPrefab;
        /// <summary>
        /// Odin's serializer stores this dictionary. A class without an entry is skipped by
        /// Prepare, while GetPhysics and GetPrice throw KeyNotFoundException for it.
        /// </summary>
        public Dictionary<ClassType, ClassConfig> classConfigs = new();

        public CarSetupDefinition()
        {
            // Generates an ID on construction; Unity replaces it with the serialized ID when the
            // asset loads.
            id = IDFactory.CreateDefinitionId();
        }

        /// <summary>
        /// Copies only the identity and display fields. classConfigs, index, availableInGame, the
        /// material and the cover prefab are not taken from the source.
        /// </summary>
        public void Init(CarSetupDefinition definition)
        {
            id = definition.ID;
            carName = definition.carName;
            description = definition.description;
            icon = definition.icon;
            iconColor = definition.iconColor;
        }

        private void CheckForUniqueID()
        {
        }

        public void Prepare()
        {
            foreach (ClassType classType in Enum.GetValues(typeof(ClassType)))
            {
                // An existing preset for this car and class wins, so repeated calls register
                // nothing twice.
                var preset = CarPresetsManager.Get.GetPreset(this, classType);

                if (preset != null)
                    continue;
                
                if (!classConfigs.TryGetValue(classType, out var classConfig))
                    continue;

                var resultPreset = new PresetConfig(this, classType);

                // A PresetConfig is built even for classes not flagged for in-game content, but
                // only flagged classes are registered.
                if (classConfig.availableInGameContent)
                    CarPresetsManager.Get.AddPreset(resultPreset);
            }
        }

        public int TotalCarPartsOfType(CarPartType carPartType)
        {
            // Counts the runtime parts whose owning setup has this setup's ID, across all classes.
            return CarSetupsManager.Get.resources.RuntimeCarParts.Count(p => p.CarSetup.ID == ID && p.carPartType == carPartType);
        }
        
        private bool NameSpecified()
        {
            return string.IsNullOrEmpty(carName);
        }

        public PhysicsConfig GetPhysics(ClassType classType) => classConfigs[classType].physics;

        public int GetPrice(ClassType classType) => classConfigs[classType].price;

        public async UniTask<List<GameObject>> GetPrefabInstances(Transform parent = null)
        {
            var bodyRequest  = $"Assets/Data/Addressables/Cars/{carName}/Prefabs/{carName}-Common-body.prefab";
            var glassRequest = $"Assets/Data/Addressables/Cars/{carName}/Prefabs/{carName}-Common-glass.prefab";

            var body  = Addressables.InstantiateAsync(bodyRequest, parent);
            var glass = Addressables.InstantiateAsync(glassRequest, parent);

            // Both loads start before either is awaited, so they run concurrently. Null results
            // are dropped afterwards; for example, a null glass gives a one-element list.
            await Task.WhenAll(new List<Task<GameObject>>()
            {
                body.Task,
                glass.Task,
            });
            
            return new[]
                {
                    body.Result,
                    glass.Result,
                }
                .Where(result => result != null)
                .ToList();
        }

        public async UniTask<GameObject> GetInteriorInstance(Transform parent, ClassType classType)
        {
            // Tries the class-specific interior first, then falls back to class D's. For carName
            // 'Car' and class B it checks 'Car-B-Interior', then 'Car-D-Interior', and returns
            // null if neither is registered.
            var requestString = $"Assets/Data/Addressables/Cars/{carName}/Prefabs/{carName}-{classType}-Interior.prefab";
            if (AddressableResourceExists(requestString))
            {
                return await Addressables.InstantiateAsync(requestString, parent);
            }
            else
            {
                requestString = $"Assets/Data/Addressables/Cars/{carName}/Prefabs/{carName}-{ClassType.D}-Interior.prefab";
                return AddressableResourceExists(requestString) ? await Addressables.InstantiateAsync(requestString, parent) : null;
            }
        }
        
        public async UniTask<GameObject> GetCoverInstance(Transform parent, ClassType classType)
        {
            // The coverPrefab field only gates loading. The instance comes from the class-specific
            // Addressables path, and a missing entry gives null.
            if (coverPrefab == null)
                return null;
            
            var requestString = $"Assets/Data/Addressables/Cars/{carName}/Prefabs/{carName}-{classType}-Cover.prefab";
            return AddressableResourceExists(requestString) ? await Addressables.InstantiateAsync(requestString, parent) : null;
        }
        
        public bool AddressableResourceExists(object key)
        {
            // Asks every registered resource locator for a GameObject location under the key
            // without loading anything, so callers can skip a load that would fail.
            return Addressables.ResourceLocators.Any(l => l.Locate(key, typeof(GameObject), out _));
        }

        private void FindAllCarParts()
        {
            // Delegates to each ClassConfig, passing its own class key.
            foreach (var classType in classConfigs.Keys)
            {
                classConfigs[classType].FindAllCarParts(this, classType);
            }
        }

        private void FindAllPhysicSetups()
        {
            foreach (var classType in classConfigs.Keys)
            {
                classConfigs[classType].FindAllPhysicSetups(this, classType);
            }
        }

        private void FixMaterialsInParts(List<CarPartController> carParts, Dictionary<string, Material> materialReferences)
        {
            
        }
    }
}
