/*
 * Builds a preview of a car preset under a transform by spawning prefabs for the setup's common
 * parts, each equipped part, the interior and, optionally, a cover. It tracks their
 * CarPartController components in carParts. Load first destroys whatever the previous load
 * tracked, then runs the spawn groups concurrently. After all groups finish, it swaps the
 * "car_common" material on every tracked part for the setup's own material. Errors inside a group
 * are logged, not rethrown, so the other groups still appear.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.Rally.Car;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.UI.Windows.Garage
{
    public class CarPresetPreviewHolder : MonoBehaviour
    {
        /// <summary>
        /// Default parent for spawned parts when Load receives no parent.
        /// </summary>
        [SerializeField] [Space(15)] private Transform container;

        /// <summary>
        /// Controllers spawned by the most recent Load. The next Load destroys each entry's
        /// GameObject, so anything added here from outside is also destroyed.
        /// </summary>
        public List<CarPartController> carParts = new();

        public async UniTask InitFromCarSetup(CarSetupDefinition carSetup, ClassType classType,
            bool showCover = false)
        {
            // Looks up the preset config for this setup and class through the CarPresetsManager
            // singleton before loading.
            var presetConfig = MonoBehaviourSingleton<CarPresetsManager>.Get.GetPreset(carSetup, classType);
            await Load(presetConfig, null, showCover);
        }

        public virtual async UniTask Load(PresetConfig presetConfig, Transform parent = null, bool showCover = false)
        {
            if (parent == null) parent = container;

            // Runs backwards so that RemoveAt never shifts an entry that has not been visited yet.
            for (var i = carParts.Count - 1; i >= 0; i--)
            {
                if (Application.isPlaying)
                    DestroyImmediate(carParts[i].gameObject);
                else
                    DestroyImmediate(carParts[i].gameObject);

                carParts.RemoveAt(i);
            }

            // When showCover is false, the cover slot is an already completed task.
            // FixCarCommonMaterial must wait for all four groups, or parts spawned later would
            // keep the placeholder material.
            await UniTask.WhenAll(InitializeCommonParts(presetConfig, parent), InitializeCoreParts(presetConfig, parent),
                InitializeCarInterior(presetConfig, parent),
                showCover ? InitializeCarCover(presetConfig, parent) : UniTask.CompletedTask);
            FixCarCommonMaterial(presetConfig);
        }

        private async UniTask InitializeCommonParts(PresetConfig presetConfig, Transform parent)
        {
            try
            {
                var parts = await presetConfig.carSetupDefinition
                    .GetPrefabInstances(parent);
                // Spawned instances without a CarPartController stay under the parent but are not
                // tracked, so the next Load does not destroy them.
                carParts.AddRange(parts
                    .Select(instance => instance.GetComponent<CarPartController>()).Where(part => part != null));
            }
            catch (System.Exception e)
            {
                Debug.LogError($"Common Parts initialization failed: {e.Message}");
            }
        }

        private async UniTask InitializeCoreParts(PresetConfig presetConfig, Transform parent)
        {
            try
            {
                // Null entries in equippedParts are skipped. ToList starts every part's task
                // before WhenAll awaits them together.
                await UniTask.WhenAll(presetConfig.equippedParts.Where(carPart => carPart != null)
                    .Select(carPart => InitializePartAsync(carPart, parent)).ToList());
            }
            catch (System.Exception e)
            {
                Debug.LogError($"Core Parts initialization failed: {e.Message}");
            }
        }

        private async UniTask InitializePartAsync(CarPartDefinition carPart, Transform parent)
        {
            try
            {
                var partInstancesTask = carPart.GetPrefabInstances(parent);

                // As with common parts, only instances that carry a CarPartController are kept.
                var partInstances = (await partInstancesTask).Select(instance => instance.GetComponent<CarPartController>())
                    .Where(part => part != null);

                foreach (var part in partInstances)
                    carParts.Add(part);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"Error initializing part: {e.Message}");
            }
        }


        private async UniTask InitializeCarInterior(PresetConfig presetConfig, Transform parent)
        {
            try
            {
                // The interior prefab depends on the preset's class type, not just the setup.
                var interiorInstance = await presetConfig.carSetupDefinition.GetInteriorInstance(parent, presetConfig.classType);

                if (interiorInstance != null)
                {
                    var instc = interiorInstance.GetComponent<CarPartController>();
                    carParts.Add(instc);
                }
            }
            catch
            {
                Debug.LogError("Core Interior Parts initialization failed.");
            }
        }

        private async UniTask InitializeCarCover(PresetConfig presetConfig, Transform parent)
        {
            // A cover is shown only for locked presets; unlocked ones spawn nothing here.
            if (presetConfig.Status.isUnlocked) return;

            try
            {
                var coverInstance = await presetConfig.carSetupDefinition.GetCoverInstance(parent, presetConfig.classType);
                if (coverInstance != null)
                {
                    var coverController = coverInstance.GetComponent<CarPartController>();
                    carParts.Add(coverController);
                }
            }
            catch
            {
                Debug.LogError("Core Parts initialization failed.");
            }
        }

        private void FixCarCommonMaterial(PresetConfig presetConfig)
        {
            foreach (var carPart in carParts)
            foreach (var mR in carPart.GetComponentsInChildren<MeshRenderer>())
            {
                // Matches by exact material name. Only the first matching slot per renderer is
                // replaced: slots [car_common, glass, car_common] become [setup material, glass,
                // car_common].
                var carCommonMaterial = mR.sharedMaterials.FirstOrDefault(m => m != null && m.name == "car_common");
                if (carCommonMaterial == null) continue;

                // sharedMaterials returns a copy in Unity, so the edited list must be assigned
                // back to the renderer.
                var mrSharedMaterials = mR.sharedMaterials.ToList();
                var i = mrSharedMaterials.IndexOf(carCommonMaterial);
                mrSharedMaterials[i] = presetConfig.carSetupDefinition.carCommonMaterial;

                mR.SetMaterials(mrSharedMaterials);
                mR.SetSharedMaterials(mrSharedMaterials);
            }
        }
    }
}
