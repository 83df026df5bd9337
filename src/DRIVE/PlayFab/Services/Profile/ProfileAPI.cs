using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace DRIVE.PlayFab.Services.Profile
{
    /// <summary>
    /// Wraps PlayFab callback calls as awaitable tasks. Every failure resolves to null rather than
    /// throwing, so callers have to check for null.
    /// </summary>
    public class ProfileAPI
    {
        public async UniTask<GetAccountInfoResult> GetUserAccountInfo(string playerID)
        {
            var uniTask = new UniTaskCompletionSource<GetAccountInfoResult>();
            PlayFabClientAPI.GetAccountInfo(
                                            new GetAccountInfoRequest()
                                            {
                                                PlayFabId = playerID
                                            },
                                            result =>
                                            {
                                                uniTask.TrySetResult(result);
                                            },
                                            error =>
                                            {
                                                // Swallows the error details, so callers can't tell
                                                // a network failure from a bad id.
                                                uniTask.TrySetResult(null);
                                            });
            return await uniTask.Task;
        }

        public async UniTask<ListUsersCharactersResult> GetUserStatIds(string playerId)
        {
            var uniTask = new UniTaskCompletionSource<ListUsersCharactersResult>();
            PlayFabClientAPI.GetAllUsersCharacters(new ListUsersCharactersRequest()
                                                   {
                                                       PlayFabId = playerId
                                                   }, result =>
                                                   {
                                                       uniTask.TrySetResult(result);
                                                   },
                                                   error => { uniTask.TrySetResult(null); });
            return await uniTask.Task;
        }
        /// <summary>
        /// Writes the given key-value pairs to the signed-in player's user data. Returns null if
        /// the request fails.
        /// </summary>
        public async UniTask<UpdateUserDataResult> UpdateUserData(Dictionary<string, string> targetData)
        {
            var uniTask = new UniTaskCompletionSource<UpdateUserDataResult>();
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
                                            {
                                                Data = targetData
                                            }, result =>
                                            {
                                                uniTask.TrySetResult(result);
                                            },
                                            error => { uniTask.TrySetResult(null); });

            return await uniTask.Task;
        }

        public async UniTask<GetUserDataResult> GetUserData()
        {
            var uniTask = new UniTaskCompletionSource<GetUserDataResult>();
            PlayFabClientAPI.GetUserData(new GetUserDataRequest()
                                         {
                                             
                                         }, result =>
                                         {
                                             uniTask.TrySetResult(result);
                                         },
                                         error => { uniTask.TrySetResult(null); });

            return await uniTask.Task;
        }
    }
}
