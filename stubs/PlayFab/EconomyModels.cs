// Stand-in for the PlayFab SDK's PlayFab.EconomyModels (Economy v2): the request and result
// models of the catalog calls the game makes for its replay files (called members only).
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.EconomyModels
{
    public partial class CatalogItem
    {
        public List<CatalogAlternateId> AlternateIds;
        public List<Content> Contents;
        public string ContentType;
        public Dictionary<string, string> Description;
        public string Id;
        public bool? IsHidden;
        public Dictionary<string, string> Title;
        public string Type;
    }

    public partial class CatalogAlternateId
    {
        public string Type;
        public string Value;
    }

    public partial class Content
    {
        public string Id;
        public string Url;
    }

    public partial class UploadInfo
    {
        public string FileName;
    }

    public partial class CreateUploadUrlsRequest : PlayFabRequestCommon
    {
        public List<UploadInfo> Files;
    }

    public partial class CreateUploadUrlsResponse : PlayFabResultCommon
    {
        public List<UploadUrlMetadata> UploadUrls;
    }

    public partial class UploadUrlMetadata
    {
        public string Id;
        public string Url;
    }

    public partial class GetItemRequest : PlayFabRequestCommon
    {
        public string Id;
    }

    public partial class GetItemResponse : PlayFabResultCommon
    {
        public CatalogItem Item;
    }

    public partial class CreateDraftItemRequest : PlayFabRequestCommon
    {
        public CatalogItem Item;
        public bool Publish;
    }

    public partial class CreateDraftItemResponse : PlayFabResultCommon
    {
        public CatalogItem Item;
    }

    public partial class UpdateDraftItemRequest : PlayFabRequestCommon
    {
        public CatalogItem Item;
        public bool Publish;
    }

    public partial class UpdateDraftItemResponse : PlayFabResultCommon
    {
        public CatalogItem Item;
    }

    public partial class SearchItemsRequest : PlayFabRequestCommon
    {
        public int Count;
        public string Filter;
        public string OrderBy;
        public string Search;
        public string Select;
    }

    public partial class SearchItemsResponse : PlayFabResultCommon
    {
        /// <summary>
        /// Only Items: the service's SearchItemsResponse also carries a ContinuationToken for
        /// fetching the next page, and this stub has no field for it, so a search returns a single
        /// page.
        /// </summary>
        public List<CatalogItem> Items;
    }
}
