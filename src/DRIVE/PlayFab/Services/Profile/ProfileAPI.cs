/*
 * Wraps four PlayFab client calls (account info, the user's characters, user data update and user
 * data read) as awaitable UniTasks. Each method creates a completion source, starts the
 * callback-based PlayFab call, and awaits the source. The success callback resolves it with
 * PlayFab's result object, and the error callback resolves it with null. Callers therefore check
 * for null instead of catching exceptions, and the PlayFab error details are not passed on.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace DRIVE.PlayFab.Services.Profile
{
    public class ProfileAPI
    {
        /// <summary>
        /// Looks up account info for any player by PlayFab id. It resolves to null if PlayFab
        /// reports an error.
        /// </summary>
        public async UniTask<GetAccountInfoResult> GetUserAccountInfo(string playerID)
        {
            // TrySetResult is used, so a second callback could not overwrite a result that is
            // already set.
            var taskCompletionSource = new UniTaskCompletionSource<GetAccountInfoResult>();
            PlayFabClientAPI.GetAccountInfo(
                                            new GetAccountInfoRequest()
                                            {
                                                PlayFabId = playerID
                                            },
                                            result =>
                                            {
                                                taskCompletionSource.TrySetResult(result);
                                            },
                                            error =>
                                            {
                                                // The error object is dropped, so callers cannot
                                                // tell a network failure from an unknown id.
                                                taskCompletionSource.TrySetResult(null);
                                            });
            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// Despite the method name, this asks PlayFab for every character of the given player.
        /// Callers treat those characters as stat ids.
        /// </summary>
        public async UniTask<ListUsersCharactersResult> GetUserStatIds(string playerId)
        {
            var taskCompletionSource = new UniTaskCompletionSource<ListUsersCharactersResult>();
            PlayFabClientAPI.GetAllUsersCharacters(new ListUsersCharactersRequest()
                                                   {
                                                       PlayFabId = playerId
                                                   }, result =>
                                                   {
                                                       taskCompletionSource.TrySetResult(result);
                                                   },
                                                   error => { taskCompletionSource.TrySetResult(null); });
            return await taskCompletionSource.Task;
        }
        /// <summary>
        /// Sends the whole dictionary as key/value user data for the logged-in player. It resolves
        /// to null on error.
        /// </summary>
        public async UniTask<UpdateUserDataResult> UpdateUserData(Dictionary<string, string> targetData)
        {
            var taskCompletionSource = new UniTaskCompletionSource<UpdateUserDataResult>();
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
                                            {
                                                Data = targetData
                                            }, result =>
                                            {
                                                taskCompletionSource.TrySetResult(result);
                                            },
                                            error => { taskCompletionSource.TrySetResult(null); });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// The request is empty, so PlayFab returns the data of the logged-in player itself.
        /// </summary>
        public async UniTask<GetUserDataResult> GetUserData()
        {
            var taskCompletionSource = new UniTaskCompletionSource<GetUserDataResult>();
            PlayFabClientAPI.GetUserData(new GetUserDataRequest()
                                         {
                                             
                                         }, result =>
                                         {
                                             taskCompletionSource.TrySetResult(result);
                                         },
                                         error => { taskCompletionSource.TrySetResult(null); });

            return await taskCompletionSource.Task;
        }
    }
}
