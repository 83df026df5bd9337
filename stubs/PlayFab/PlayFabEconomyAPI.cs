// Stand-in for the PlayFab SDK's PlayFab.PlayFabEconomyAPI (Economy v2): each call goes to the
// in-memory server (PlayFab.StandIn.PlayFabBackend) and its answer reaches the result or error
// callback on the main thread a frame later, as the real SDK's responses do.
using System;
using System.Collections.Generic;
using PlayFab.EconomyModels;
using PlayFab.StandIn;

namespace PlayFab
{
    public static partial class PlayFabEconomyAPI
    {
        /// <summary>
        /// customData and extraHeaders are ignored here. The SDK differs: it hands customData back
        /// on the result and the error and sends extraHeaders with the request.
        /// </summary>
        public static void CreateUploadUrls(CreateUploadUrlsRequest request, Action<CreateUploadUrlsResponse> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Catalog/CreateUploadUrls", () => PlayFabBackend.CreateUploadUrls(request), resultCallback, errorCallback);
        }

        public static void GetItem(GetItemRequest request, Action<GetItemResponse> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Catalog/GetItem", () => PlayFabBackend.GetItem(request), resultCallback, errorCallback);
        }

        public static void CreateDraftItem(CreateDraftItemRequest request, Action<CreateDraftItemResponse> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Catalog/CreateDraftItem", () => PlayFabBackend.CreateDraftItem(request), resultCallback, errorCallback);
        }

        public static void UpdateDraftItem(UpdateDraftItemRequest request, Action<UpdateDraftItemResponse> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Catalog/UpdateDraftItem", () => PlayFabBackend.UpdateDraftItem(request), resultCallback, errorCallback);
        }

        public static void SearchItems(SearchItemsRequest request, Action<SearchItemsResponse> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabBackend.Answer("/Catalog/SearchItems", () => PlayFabBackend.SearchItems(request), resultCallback, errorCallback);
        }
    }
}
