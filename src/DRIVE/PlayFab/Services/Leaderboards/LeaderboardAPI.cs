/*
 * Wraps four PlayFab cloud script functions as awaitable UniTasks: a page of entries for a track
 * and car class, a single better entry, a random entry, and a score upload. Each method completes
 * a UniTaskCompletionSource from PlayFab's callbacks. Errors resolve to null, or to false for the
 * upload, rather than throwing. Each anonymous FunctionParameter object takes its property names
 * from the C# variables, so renaming a parameter changes the key the cloud function receives.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using PlayFab;
using PlayFab.ClientModels;

namespace DRIVE.PlayFab.Services.Leaderboards
{
    public class LeaderboardAPI
    {
        /// <summary>
        /// By default it asks for 12 results starting at position 0, and both values are forwarded
        /// unchanged to the cloud function.
        /// </summary>
        public async UniTask<List<PFLeaderboardEntryData>> GetTrackClassLeaderboards(string targetStatId,
            string targetTrackId, string targetCarClass, int maxResults = 12, int targetStartPosition = 0)
        {
            var taskCompletionSource = new UniTaskCompletionSource<List<PFLeaderboardEntryData>>();

            PlayFabClientAPI.ExecuteCloudScript<List<PFLeaderboardEntryData>>(new ExecuteCloudScriptRequest
            {
                FunctionName = "getTrackLeaderboardData",
                FunctionParameter = new
                {
                    targetStatId,
                    targetTrackId,
                    targetCarClass,
                    maxResults,
                    targetStartPosition
                },
            }, result =>
            {
                // The as cast yields null if the function result is not a
                // List<PFLeaderboardEntryData>, so even a successful request can resolve to null.
                var entries = result.FunctionResult as List<PFLeaderboardEntryData>;
                taskCompletionSource.TrySetResult(entries);
            }, _ => { taskCompletionSource.TrySetResult(null); });

            return await taskCompletionSource.Task;
        }
        
        /// <summary>
        /// Unlike the track query, this one sends the class under the key targetCarClassId and adds
        /// the player's character id.
        /// </summary>
        public async UniTask<List<PFLeaderboardEntryData>> GetSingleBetterLeaderboardEntry(string targetStatId, string targetCarClassId, 
            string targetTrackId, string targetCharacterId)
        {
            var taskCompletionSource = new UniTaskCompletionSource<List<PFLeaderboardEntryData>>();

            PlayFabClientAPI.ExecuteCloudScript<List<PFLeaderboardEntryData>>(new ExecuteCloudScriptRequest
            {
                FunctionName = "getBetterSingleTrackLeaderboardData",
                FunctionParameter = new
                {
                    targetStatId,
                    targetTrackId,
                    targetCarClassId,
                    targetCharacterId,
                },
            }, result =>
            {
                var entries = result.FunctionResult as List<PFLeaderboardEntryData>;
                taskCompletionSource.TrySetResult(entries);
            }, _ => { taskCompletionSource.TrySetResult(null); });

            return await taskCompletionSource.Task;
        }

        public async UniTask<PFLeaderboardEntryData> GetRandomLeaderboardEntry(string targetStatId, string targetCarClassId, 
            string targetTrackId, string targetCharacterId)
        {
            var taskCompletionSource = new UniTaskCompletionSource<PFLeaderboardEntryData>();

            PlayFabClientAPI.ExecuteCloudScript<PFLeaderboardEntryData>(new ExecuteCloudScriptRequest
            {
                FunctionName = "getRandomTrackLeaderboardData",
                FunctionParameter = new
                {
                    targetStatId,
                    targetTrackId,
                    targetCarClassId,
                    targetCharacterId,
                },
            }, result =>
            {
                // Returns a single entry rather than a list; a failed request or a result of
                // another type gives null.
                var entry = result.FunctionResult as PFLeaderboardEntryData;
                taskCompletionSource.TrySetResult(entry);
            }, _ => { taskCompletionSource.TrySetResult(null); });

            return await taskCompletionSource.Task;
        }

        public async UniTask<bool> UploadLeaderboardData(int reportScore, string targetCharacterId, string targetStatId, 
            string targetTrackId, string targetDetailsData)
        {
            var taskCompletionSource = new UniTaskCompletionSource<bool>();

            // Uses the untyped ExecuteCloudScript overload. True only means the request's success
            // callback ran, because the function result itself is not read.
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "uploadLeaderboardData",
                FunctionParameter = new
                {
                    targetCharacterId,
                    targetStatId,
                    reportScore,
                    targetTrackId,
                    targetDetailsData,
                },
            }, _ => { taskCompletionSource.TrySetResult(true); }, _ => { taskCompletionSource.TrySetResult(false); });

            return await taskCompletionSource.Task;
        }
    }
}
