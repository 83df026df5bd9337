/*
 * Moves replay files between the local replays folder under Application.persistentDataPath and
 * PlayFab Economy catalog items. Uploading asks PlayFab for an upload URL and PUTs the local
 * .replay bytes there. It then either creates a new published catalog item or updates an existing
 * one to point at the uploaded content. Downloading finds a catalog item by id, by friendly-id
 * filename and creator, or as the newest replay matching a track search, fetches its first content
 * URL and writes the bytes to a .replay file. Each callback-style PlayFab call is bridged to an
 * awaitable through a UniTaskCompletionSource that both the success and error callbacks complete,
 * and upload failures surface as null while download failures surface as a ReplayReplayData
 * flagged as an error.
 */
using System;
using System.IO;
using PlayFab;
using PlayFab.EconomyModels;
using UnityEngine;
using System.Linq;

using Cysharp.Threading.Tasks;
using UnityEngine.Networking;
using Content = PlayFab.EconomyModels.Content;

namespace DRIVE.PlayFab.Services.Replays
{
    public class ReplayAPI
    {
        private static bool IsInsideFolder(string filePath, string folder)
        {
            // Normalizes the folder to an absolute path ending in exactly one platform separator,
            // so "/data/replays" and "/data/replays/" both become "/data/replays/" and a sibling
            // such as "/data/replays2/x" cannot match by prefix.
            var fullFolder = Path.GetFullPath(folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments before the prefix test, so
            // "/data/replays/../x.replay" becomes "/data/x.replay" and returns false; the
            // comparison is ordinal and therefore case-sensitive.
            return Path.GetFullPath(filePath).StartsWith(fullFolder, StringComparison.Ordinal);
        }
        /// <summary>
        /// Requests a single upload URL for the given file name and returns the response, or null
        /// if PlayFab reports an error, so callers test for null instead of catching.
        /// </summary>
        private async UniTask<CreateUploadUrlsResponse> CreateUploadUrl(string filename)
        {
            UniTaskCompletionSource<CreateUploadUrlsResponse> taskCompletionSource = new UniTaskCompletionSource<CreateUploadUrlsResponse>();

            PlayFabEconomyAPI.CreateUploadUrls(
                new CreateUploadUrlsRequest
                {
                    Files = new System.Collections.Generic.List<UploadInfo>
                    {
                        new UploadInfo
                        {
                            FileName = filename
                        }
                    }
                },
                result =>
                {
                    taskCompletionSource.TrySetResult(result);
                },
                result =>
                {
                    taskCompletionSource.TrySetResult(null);
                });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// Uploads the local replay named filename and returns the catalog item id and content URL,
        /// or null if URL creation, the HTTP upload or the catalog step fails. Passing a non-empty
        /// fileId updates that existing item instead of creating a new one.
        /// </summary>
        public async UniTask<ReplayFileData> UploadReplay(string filename, string description, string fileId = "")
        {
            var results = await CreateUploadUrl(filename);
            if (results == null)
            {
                return null;
            }

            // Only one file was requested, so the first entry holds both the PUT target and the id
            // that is later stored as the catalog item's content id.
            var uploadUrl = results.UploadUrls[0].Url;
            var uploadId = results.UploadUrls[0].Id;

            // The local file is read from the replays subfolder of persistentDataPath with a
            // .replay extension; a missing file makes ReadAllBytesAsync throw rather than return
            // null.
            var filePath = Application.persistentDataPath + "/replays/" + filename + ".replay";
            var data = await File.ReadAllBytesAsync(filePath);
            
            var request = UnityWebRequest.Put(uploadUrl, data);
            // These headers go with the raw PUT to the returned URL; x-ms-blob-type is the Azure
            // Blob Storage header that names the blob kind.
            request.SetRequestHeader("Content-Type", "text/plain");
            request.SetRequestHeader("comp", "blob");
            request.SetRequestHeader("x-ms-blob-type", "blockblob");
            await request.SendWebRequest().ToUniTask();

            // Only connection and protocol errors count as failure here; in either case the
            // uploaded bytes are not attached to any catalog item.
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                return null;
            }

            // The upload id and URL are passed on so that the catalog item's content entry points
            // at the bytes just uploaded.
            var draftResult = await TryCreateDraft(filename, description, uploadId, uploadUrl, fileId);

            return draftResult;
        }

        /// <summary>
        /// Chooses between updating an existing item and creating a new one. Both branches finish
        /// by completing the same completion source, which the last line awaits.
        /// </summary>
        private async UniTask<ReplayFileData> TryCreateDraft(string filename, string description, string uploadId,
            string uploadUrl, string fileId)
        {
            UniTaskCompletionSource<ReplayFileData> taskCompletionSource = new UniTaskCompletionSource<ReplayFileData>();

            // With a fileId, the existing item is fetched first so that its other fields, such as
            // the title, are sent back unchanged and only contents and description are replaced.
            if (fileId.IsNOTNullOrEmpty())
            {
                PlayFabEconomyAPI.GetItem(
                    new GetItemRequest
                    {
                        Id = fileId
                    },
                    async searchResult =>
                    {
                        // An item without any content entries is not updated and yields null, the
                        // same as a missing item.
                        if (searchResult.Item != null && searchResult.Item.Contents.Count > 0)
                        {
                            var item = searchResult.Item;
                            // Replaces every previous content entry with just the new upload, so
                            // the item afterwards refers only to the latest replay bytes.
                            item.Contents = new System.Collections.Generic.List<Content>
                            {
                                new Content
                                {
                                    Id = uploadId,
                                    Url = uploadUrl
                                }
                            };
                            // The description is rewritten under the "neutral" key only, dropping
                            // any other localized descriptions the item had.
                            item.Description = new System.Collections.Generic.Dictionary<string, string>
                            {
                                {"neutral", description}
                            };

                            var draftResult = await UpdateDraft(item);

                            taskCompletionSource.TrySetResult(draftResult);
                        }
                        else
                        {
                            taskCompletionSource.TrySetResult(null);
                        }
                    },
                    result =>
                    {
                        // A failed GetItem also resolves to null, so an unknown fileId does not
                        // fall back to creating a new item.
                        taskCompletionSource.TrySetResult(null);
                    });
            }
            else
            {
                var draftResult = await CreateDraft(filename, description, uploadId, uploadUrl);

                taskCompletionSource.TrySetResult(draftResult);
            }

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// Creates and publishes a new ugc catalog item whose content points at the uploaded file.
        /// Returns its id and first content URL, or null on error or when the response carries no
        /// contents.
        /// </summary>
        private async UniTask<ReplayFileData> CreateDraft(string filename, string description, string uploadId,
            string uploadUrl)
        {
            UniTaskCompletionSource<ReplayFileData> taskCompletionSource = new UniTaskCompletionSource<ReplayFileData>();

            PlayFabEconomyAPI.CreateDraftItem(
                new CreateDraftItemRequest
                {
                    Publish = true,
                    Item = new CatalogItem
                    {
                        Type = "ugc",
                        Title = new System.Collections.Generic.Dictionary<string, string>
                        {
                            {"neutral", filename ?? ""}
                        },
                        Description = new System.Collections.Generic.Dictionary<string, string>
                        {
                            {"neutral", description}
                        },
                        ContentType = "REPLAYS",
                        IsHidden = false,
                        Contents = new System.Collections.Generic.List<Content>
                        {
                            new Content
                            {
                                Id = uploadId,
                                Url = uploadUrl
                            }
                        },
                        AlternateIds = new System.Collections.Generic.List<CatalogAlternateId>
                        {
                            new CatalogAlternateId
                            {
                                // The filename also becomes a FriendlyId alternate id, which
                                // DownloadReplayByFilename filters on and DownloadRandomReplay
                                // uses to name the saved file; a null filename becomes an empty
                                // string here and in the title.
                                Value = filename ?? "",
                                Type = "FriendlyId"
                            }
                        }
                    }
                },
                result =>
                {
                    // The result is built from the item PlayFab returns rather than the request,
                    // so fileId is the id PlayFab assigned.
                    var content = result.Item.Contents.FirstOrDefault();

                    taskCompletionSource.TrySetResult(content == null
                        ? null
                        : new ReplayFileData()
                        {
                            fileId = result.Item.Id,
                            fileUrl = content.Url
                        });
                },
                result =>
                {
                    taskCompletionSource.TrySetResult(null);
                });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// Publishes the modified existing item and maps the response the same way CreateDraft
        /// does; any error resolves to null.
        /// </summary>
        private async UniTask<ReplayFileData> UpdateDraft(CatalogItem catalogItem)
        {
            UniTaskCompletionSource<ReplayFileData> taskCompletionSource = new UniTaskCompletionSource<ReplayFileData>();

            PlayFabEconomyAPI.UpdateDraftItem(
                new UpdateDraftItemRequest
                {
                    Publish = true,
                    Item = catalogItem
                },
                result =>
                {
                    var content = result.Item.Contents.FirstOrDefault();

                    taskCompletionSource.TrySetResult(content == null
                        ? null
                        : new ReplayFileData()
                        {
                            fileId = result.Item.Id,
                            fileUrl = content.Url
                        });
                },
                result =>
                {
                    taskCompletionSource.TrySetResult(null);
                });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// Downloads the item with the given catalog id and saves it as filename.replay in the
        /// replays folder. Every outcome, including PlayFab errors and HTTP failures, completes
        /// with a ReplayReplayData, and on failure isError is set with the message in replayTitle.
        /// </summary>
        public async UniTask<ReplayReplayData> DownloadReplayByFileID(string fileId, string filename)
        {
            UniTaskCompletionSource<ReplayReplayData> taskCompletionSource = new UniTaskCompletionSource<ReplayReplayData>();

            PlayFabEconomyAPI.GetItem(
                new GetItemRequest
                {
                    Id = fileId
                },
                async searchResult =>
                {
                    // An item with no contents gets the same "being processed" message as a
                    // missing item.
                    if (searchResult.Item != null && searchResult.Item.Contents.Count > 0)
                    {
                        var ugcItem = searchResult.Item;

                        // Entries without a URL are skipped; if none has one, an error is returned
                        // and no HTTP request is made.
                        var ugcContent = ugcItem.Contents.FirstOrDefault(i => i.Url.IsNOTNullOrEmpty());

                        if (ugcContent == null)
                        {
                            var errorData = new ReplayReplayData("Found UGC File, but there is no replay file uploaded.");
                            taskCompletionSource.TrySetResult(errorData);
                            return;
                        }

                        // A plain GET into a memory buffer, so the whole replay is held in memory
                        // before it is written.
                        var www = new UnityWebRequest(ugcContent.Url);
                        www.downloadHandler = new DownloadHandlerBuffer();

                        await www.SendWebRequest().ToUniTask();

                        if (www.result == UnityWebRequest.Result.ConnectionError ||
                            www.result == UnityWebRequest.Result.ProtocolError)
                        {
                            var replayData = new ReplayReplayData(www.error);
                            taskCompletionSource.TrySetResult(replayData);
                        }
                        else
                        {
                            var filePath = Application.persistentDataPath + "/replays/" + filename + ".replay";
                            // FileMode.Create truncates an existing file of the same name, so a
                            // download replaces the local copy.
                            using (var writer = new BinaryWriter(File.Open(filePath, FileMode.Create)))
                            {
                                writer.Write(www.downloadHandler.data);
                                writer.Close();
                            }

                            // Title and description come from the fetched catalog item and are
                            // paired with the path just written.
                            var successData = new ReplayReplayData(searchResult.Item, filePath);

                            taskCompletionSource.TrySetResult(successData);
                        }
                    }
                    else
                    {
                        var errorData = new ReplayReplayData("There is no replay file or its being processed (up. to 1min)");
                        taskCompletionSource.TrySetResult(errorData);
                    }
                },
                result =>
                {
                    // PlayFab's error report text becomes the message, so failures are returned as
                    // data rather than thrown.
                    var errorData = new ReplayReplayData(result.GenerateErrorReport());
                    taskCompletionSource.TrySetResult(errorData);
                });

            return await taskCompletionSource.Task;
        }

        /// <summary>
        /// Finds the replay whose FriendlyId alternate id equals filename and whose creator is the
        /// given title player account, downloads it and saves it under filename.replay.
        /// </summary>
        public async UniTask<ReplayReplayData> DownloadReplayByFilename(string filename, string titleUserId)
        {
            UniTaskCompletionSource<ReplayReplayData> taskCompletionSource = new UniTaskCompletionSource<ReplayReplayData>();
            // Single quotes in filename and titleUserId are doubled before going into the filter's
            // quoted literals, so a name like Bob's becomes 'Bob''s'. Count = 1 keeps only the
            // first match.
            PlayFabEconomyAPI.SearchItems(
            new SearchItemsRequest
            {
                // Search by filename (Friendly ID)
                Search = filename ?? "",
                Count = 1,
                // Include filter and select to reduce bandwidth
                Filter = $"ContentType eq 'REPLAYS' and alternateIds/any(a: a/Value eq '{filename?.Replace("'", "''")}') and creatorId eq 'title_player_account!{titleUserId?.Replace("'", "''")}'",
                Select = "contents",
            },
            async searchResult =>
            {
                // Zero matches gives the same "being processed" error as an item without content.
                if (searchResult.Items.Count > 0)
                {
                    var ugcItem = searchResult.Items[0];

                    var ugcContent = ugcItem.Contents.FirstOrDefault(i => i.Url.IsNOTNullOrEmpty());

                    if (ugcContent == null)
                    {
                        var errorData = new ReplayReplayData("Found UGC File, but there is no replay file uploaded.");
                        taskCompletionSource.TrySetResult(errorData);
                        return;
                    }

                    var www = new UnityWebRequest(ugcContent.Url);
                    www.downloadHandler = new DownloadHandlerBuffer();

                    await www.SendWebRequest().ToUniTask();

                    if (www.result == UnityWebRequest.Result.ConnectionError ||
                        www.result == UnityWebRequest.Result.ProtocolError)
                    {
                        var replayData = new ReplayReplayData(www.error);
                        taskCompletionSource.TrySetResult(replayData);
                    }
                    else
                    {
                        var filePath = Application.persistentDataPath + "/replays/" + filename + ".replay";
                        using (var writer = new BinaryWriter(File.Open(filePath, FileMode.Create)))
                        {
                            writer.Write(www.downloadHandler.data);
                            writer.Close();
                        }

                        var successData = new ReplayReplayData(ugcItem, filePath);

                        taskCompletionSource.TrySetResult(successData);
                    }
                }
                else
                {
                    var errorData = new ReplayReplayData("There is no replay file or its being processed (up. to 1min)");
                    taskCompletionSource.TrySetResult(errorData);
                }
            },
            result =>
            {
                var errorData = new ReplayReplayData(result.GenerateErrorReport());
                taskCompletionSource.TrySetResult(errorData);
            });

            return await taskCompletionSource.Task;
        }
        
        /// <summary>
        /// Searches replay items by track id and takes the most recently modified of the first
        /// three results that has a content URL. That item is saved under its FriendlyId alternate
        /// id. On success the catalog item is returned alongside the data; on any error null takes
        /// its place.
        /// </summary>
        public async UniTask<(ReplayReplayData, CatalogItem)> DownloadRandomReplay(string trackId)
        {
            UniTaskCompletionSource<(ReplayReplayData, CatalogItem)> taskCompletionSource = new UniTaskCompletionSource<(ReplayReplayData, CatalogItem)>();

            // Results are ordered newest first and limited to three, so only those three are
            // checked for a URL.
            PlayFabEconomyAPI.SearchItems(
                new SearchItemsRequest
                {
                    // Search by map ID
                    Search = trackId ?? "",
                    Count = 3,
                    Filter = $"ContentType eq 'REPLAYS'",
                    Select = "contents",
                    OrderBy = "lastModifiedDate desc"
                },
                async searchResult =>
                {
                    if (searchResult.Items.Count > 0)
                    {
                        //Get latest replay with content
                        var ugcItem = searchResult.Items.FirstOrDefault(i =>
                            i.Contents.FirstOrDefault(u => u.Url.IsNOTNullOrEmpty()) != null);

                        // ugcItem is null when none of the three has a URL; the null-conditional
                        // sends that case to the error branch below.
                        var ugcContent = ugcItem?.Contents.FirstOrDefault(i => i.Url.IsNOTNullOrEmpty());

                        if (ugcContent == null)
                        {
                            var errorData = new ReplayReplayData("Found UGC File, but there is no replay file uploaded.");
                            taskCompletionSource.TrySetResult((errorData, null));
                            return;
                        }
                        
                        var www = new UnityWebRequest(ugcContent.Url);
                        www.downloadHandler = new DownloadHandlerBuffer();

                        await www.SendWebRequest().ToUniTask();

                        if (www.result == UnityWebRequest.Result.ConnectionError ||
                            www.result == UnityWebRequest.Result.ProtocolError)
                        {
                            var replayData = new ReplayReplayData(www.error);
                            taskCompletionSource.TrySetResult((replayData, null));
                        }
                        else
                        {
                            var replaysFolder = Application.persistentDataPath + "/replays/";
                            // The local file name comes from the item's first alternate id, not
                            // from a caller argument; an item with no alternate ids makes First
                            // throw.
                            var filePath = replaysFolder + ugcItem.AlternateIds.First()
                                .Value + ".replay";
                            // The name comes from catalog data, so the resolved path is checked; a
                            // value such as "../x" would land beside the folder and is rejected
                            // before any file is opened.
                            if (!IsInsideFolder(filePath, replaysFolder))
                            {
                                var errorData = new ReplayReplayData("Found UGC File, but its replay file name is not valid.");
                                taskCompletionSource.TrySetResult((errorData, null));
                                return;
                            }
                            using (var writer = new BinaryWriter(File.Open(filePath, FileMode.Create)))
                            {
                                writer.Write(www.downloadHandler.data);
                                writer.Close();
                            }

                            var successData = new ReplayReplayData(ugcItem, filePath);

                            // The catalog item is returned as well so the caller can read fields
                            // beyond title and description.
                            taskCompletionSource.TrySetResult((successData, ugcItem));
                        }
                    }
                    else
                    {
                        var errorData = new ReplayReplayData("There is no replay file or its being processed (up. to 1min)");
                        taskCompletionSource.TrySetResult((errorData, null));
                    }
                },
                result =>
                {
                    var errorData = new ReplayReplayData(result.GenerateErrorReport());
                    taskCompletionSource.TrySetResult((errorData, null));
                });

            return await taskCompletionSource.Task;
        }
    }
}
