// Stand-in for Rewired's user data store: Save writes the player's controller maps (each map's
// bindings) as JSON to a file in Application.persistentDataPath, and Load puts them back, so a
// remapping survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Rewired.StandIn;
using UnityEngine;

namespace Rewired.Data
{
    public partial class UserDataStore
    {
        internal const string FileName = "RewiredUserData.json";

        private sealed class SavedMap
        {
            public ControllerType controllerType;
            public int controllerId;
            public string category;
            public string layout;
            public List<SavedElementMap> elementMaps = new List<SavedElementMap>();
        }

        private sealed class SavedElementMap
        {
            public int actionId;
            public ControllerElementType elementType;
            public int elementIdentifierId;
            public Pole axisContribution;
            public AxisRange axisRange;
        }

        internal UserDataStore() { }

        internal static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        /// <summary>Writes every map of the player to the file.</summary>
        public void Save()
        {
            var player = InputState.Player;
            var saved = player.Maps.Select(map => new SavedMap
            {
                controllerType = map.controller.type,
                controllerId = map.controller.id,
                category = InputManagerData.CategoryName(map.categoryId),
                layout = InputManagerData.DefaultLayout,
                elementMaps = map.AllMaps.Select(e => new SavedElementMap
                {
                    actionId = e.actionId,
                    elementType = e.elementType,
                    elementIdentifierId = e.elementIdentifierId,
                    axisContribution = e.axisContribution,
                    axisRange = e.axisRange,
                }).ToList(),
            }).ToList();
            // This stub writes one JSON file, while the UserDataStore_PlayerPrefs store that ships
            // with Rewired keeps its data in PlayerPrefs.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(saved, Formatting.Indented));
        }

        /// <summary>Puts the saved bindings in the player's maps; without a saved file the maps
        /// stay as they are.</summary>
        public void Load()
        {
            var path = FilePath;
            if (!File.Exists(path)) return;
            List<SavedMap> saved;
            try
            {
                saved = JsonConvert.DeserializeObject<List<SavedMap>>(File.ReadAllText(path));
            }
            catch (Exception e) when (e is JsonException || e is IOException)
            {
                Debug.LogWarning($"Rewired: the saved controller maps could not be read ({e.Message}).");
                return;
            }
            if (saved == null) return;

            var maps = InputState.Player.controllers.maps;
            foreach (var savedMap in saved)
            {
                var map = maps.GetMap(savedMap.controllerType, savedMap.controllerId, savedMap.category, savedMap.layout);
                if (map == null) continue;
                map.Clear();
                foreach (var e in savedMap.elementMaps)
                {
                    if (InputManagerData.GetAction(e.actionId) == null) continue;
                    map.Add(ActionElementMap.Create(e.actionId, e.elementType, e.elementIdentifierId, e.axisContribution, e.axisRange));
                }
            }
        }
    }
}
