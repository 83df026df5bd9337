/*
 * Shared game data asset that, once Init is awaited, also holds the runtime lists of car setups
 * and car parts. Init fills RuntimeCarSetups from the Addressables assets labelled "carSetup" that
 * are flagged available in game. It then builds RuntimeCarParts by flattening those setups' part
 * lists. Both properties stay null until Init runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Pacenotes.Configs;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace DRIVE.CarSetups
{
    [CreateAssetMenu(fileName = "GameResources", menuName = "#DRIVE/GameResources")]
    public class GameResources : SerializedScriptableObject
    {
        public System.Collections.Generic.List<PacenoteTypeDefinition> pacenotes;
        public System.Collections.Generic.List<CarPartDefinition> RuntimeCarParts { get; private set; }
        public System.Collections.Generic.Dictionary<string, Material> materialReferences = new();
        public System.Collections.Generic.List<CarClassDefinition> classDefinitions = new();
        public System.Collections.Generic.List<CarSetupDefinition> RuntimeCarSetups { get; private set; }

        /// <summary>
        /// The order matters: the parts pass reads RuntimeCarSetups, so it must run after the
        /// setups are loaded.
        /// </summary>
        public async UniTask Init()
        {
            await LoadRuntimeCarSetups();
            await LoadRuntimeCarParts();
        }

        private async UniTask LoadRuntimeCarSetups()
        {
            RuntimeCarSetups = new System.Collections.Generic.List<CarSetupDefinition>();
            // The callback runs once for each loaded asset, and only setups with availableInGame
            // set are added.
            await Addressables.LoadAssetsAsync<CarSetupDefinition>(
                "carSetup",
                definition =>
                {
                    if (definition.availableInGame)
                    {
                        RuntimeCarSetups.Add(definition);
                    }
                }
            );
        }

        private async UniTask LoadRuntimeCarParts()
        {
            RuntimeCarParts = new System.Collections.Generic.List<CarPartDefinition>();
            // Gathers every part from every part-type list of every class config of every runtime
            // setup. A part listed in several lists is added once per listing.
            var allParts = RuntimeCarSetups
                    .SelectMany(carSetup => carSetup.classConfigs.Values
                        .SelectMany(classConfig => classConfig.parts.Values),
                    (carSetup, parts) => new { carSetup, parts })
                .SelectMany(a => a.parts, (a, definition) => definition);
            foreach (var part in allParts)
            {
                RuntimeCarParts.Add(part);
            }
        }
    }
}
