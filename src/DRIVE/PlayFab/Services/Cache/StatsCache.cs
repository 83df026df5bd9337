/*
 * Maps each car class name to its PlayFab character ID. PFService.GetSaveKey(ClassType) uses it,
 * looking up the lowercased class name. Set replaces the whole mapping from a character list and
 * saves through CacheService. Init rebuilds the lookup from the stored list.
 */
using System.Collections.Generic;
using DRIVE.PlayFab.Core;
using PlayFab.ClientModels;
namespace DRIVE.PlayFab.Services.Cache
{
	[System.Serializable]
	public class StatsCache
	{
		List<StatsCacheData> stats = new List<StatsCacheData>();
		Dictionary<string, string> statIds = new Dictionary<string, string>();

        /// <summary>
        /// Init
        /// </summary>
        public void Init()
        {
			if (statIds == null)
			{
				statIds = new Dictionary<string, string>();
			}

			if (stats == null)
			{
				stats = new List<StatsCacheData>();
			}

			foreach (var data in stats)
			{
				// Assigning through the indexer lets the last duplicate win without throwing.
				statIds[data.classType] = data.playFabId;
			}
		}

		public void Set(List<CharacterResult> characters)
		{
			statIds.Clear();
			stats.Clear();

			foreach (var character in characters)
			{
				statIds[character.CharacterType] = character.CharacterId;
				stats.Add(new StatsCacheData() { classType = character.CharacterType, playFabId = character.CharacterId });
			}

			PFService.Get<CacheService>().SaveCacheData();
        }

		public string Get(string classType)
		{
			// A class with no cached ID returns null.
			statIds.TryGetValue(classType, out var playFabId);
			return playFabId;
		}

		public bool IsEmpty()
		{
			// Checks the list, which Set and Init keep in step with the dictionary.
			return stats.Count == 0;
		}
	}

	[System.Serializable]
	public class StatsCacheData
	{
		public string classType;
		public string playFabId;
	}
}
