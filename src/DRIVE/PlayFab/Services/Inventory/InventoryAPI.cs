/*
 * Turns PlayFab's callback-based cloud script calls for unlocking car parts and car setups into
 * awaitable UniTasks. Each call completes a UniTaskCompletionSource from the success or error
 * callback. A request error, or a function result that is not a List<PFItem>, resolves to null
 * instead of throwing, so callers must handle null.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using PlayFab;
using PlayFab.ClientModels;

namespace DRIVE.PlayFab.Services.Inventory
{
    public class InventoryAPI
    {
        public async UniTask<List<PFItem>> UnlockCarParts(List<string> ids)
        {
            var taskCompletionSource = new UniTaskCompletionSource<List<PFItem>>();

            // The anonymous object's property name, ids, becomes the argument name the cloud
            // function receives.
            PlayFabClientAPI.ExecuteCloudScript<List<PFItem>>(new ExecuteCloudScriptRequest
            {
                FunctionName = "unlockCarParts",
                FunctionParameter = new
                {
                    ids = ids,
                }
            }, result =>
            {
                var items = result.FunctionResult as List<PFItem>;
                taskCompletionSource.TrySetResult(items);
            }, _ => { taskCompletionSource.TrySetResult(null); });

            return await taskCompletionSource.Task;
        }

        public async UniTask<List<PFItem>> UnlockCarSetups(List<string> ids)
        {
            var taskCompletionSource = new UniTaskCompletionSource<List<PFItem>>();

            PlayFabClientAPI.ExecuteCloudScript<List<PFItem>>(new ExecuteCloudScriptRequest
            {
                FunctionName = "unlockCarSetups",
                FunctionParameter = new
                {
                    ids = ids,
                }
            }, result =>
            {
                var items = result.FunctionResult as List<PFItem>;
                taskCompletionSource.TrySetResult(items);
            }, _ => { taskCompletionSource.TrySetResult(null); });

            return await taskCompletionSource.Task;
        }
    }
}
