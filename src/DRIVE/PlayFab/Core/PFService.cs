using DRIVE.CarSetups.Core;
using System;
using System.Collections.Concurrent;
using Cysharp.Threading.Tasks;
using DRIVE.PlayFab.Services.Cache;
using DRIVE.TrackPaths.Configs;
using DRIVE.Managers;

namespace DRIVE.PlayFab.Core
{
    public abstract class PFService
    {
        /// <summary>
        /// A single instance per service type is shared by the whole process.
        /// </summary>
        static readonly ConcurrentDictionary<Type, PFService> Services = new ConcurrentDictionary<Type, PFService>();

        public virtual async UniTask Init() { }

        public static T Get<T>() where T : PFService, new()
        {
            // GetOrAdd creates the service on first use, but Init is not called here; callers must
            // await Init before use.
            return (T) Services.GetOrAdd(typeof(T),
                                _ => new T());
        }

        /// <summary>
        /// Calls log out process on all services.
        /// </summary>
        internal void LogoutProcess()
        {
            foreach (var pfService in Services.Values)
            {
                // Notifies every service created so far, including the caller.
                pfService?.OnLogout();
            }
        }

        protected virtual void OnLogout() { }

        /// <summary>
        /// Get Save key based on playerCarClass type and track id.
        /// </summary>
        /// <param name="playerCarClass">Target car type.</param>
        /// <param name="trackPathDefinition">If not provided, defaults to selected track.</param>
        public static string GetSaveKey(ClassType playerCarClass, TrackPathDefinition trackPathDefinition = null)
        {
            // Resolves the class to its cached character ID, using the lowercased class name; an
            // unknown class gives an ID of null and a key such as "t1-".
            return GetSaveKey(Get<CacheService>().Stats.Get(playerCarClass.ToString().ToLower()), trackPathDefinition);
        }

        /// <summary>
        /// Get Save key based on other player CharacterId and track id.
        /// </summary>
        /// <param name="trackPathDefinition">If not provided, defaults to selected track.</param>
        public static string GetSaveKey(string otherPlayerCharacterId, TrackPathDefinition trackPathDefinition = null)
        {
            var trackId = trackPathDefinition == null ? BiomesManager.Get.SelectedTrack.SelectedTrackDefinition.id : trackPathDefinition.id;
            // For example, track "t1" and character "ABC" give "t1-ABC"; ReplaysCache keys use
            // this format.
            return $"{trackId}-{otherPlayerCharacterId}";
        }
    }
}
