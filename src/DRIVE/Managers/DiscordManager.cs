/*
 * Pulls community statistics and member lists from Discord's public web API for display in the
 * game. Init starts the invite-count request and returns without waiting for it; when the request
 * completes, the approximate total and online counts land in two public fields and IsInitialized
 * turns true. The widget request fills membersData, from which GetMembers draws a random sample
 * and downloads each chosen member's avatar texture, caching it on the member object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

using DRIVE.PlayFab.Utils;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Cache;
using DRIVE.PlayFab.Services.Authentication;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using DRIVE.Utils;
using Cysharp.Threading.Tasks;

namespace DRIVE.Managers
{
    public class DiscordManager : MonoBehaviourSingleton<DiscordManager>
    {
        public enum DiscordMemberStatus
        {
            Idle,
            DoNotDisturb,
            Online,
        }

        [Serializable]
        public class DiscordMemberData
        {
            /// <summary>
            /// Maps the raw status string: "idle" and "dnd" get their own values, and any other
            /// string, including null, is treated as Online.
            /// </summary>
            public DiscordMemberStatus Status
            {
                get
                {
                    switch (status)
                    {
                        case "idle":
                            return DiscordMemberStatus.Idle;
                        case "dnd":
                            return DiscordMemberStatus.DoNotDisturb;
                        default:
                            return DiscordMemberStatus.Online;
                    }
                }
            }

            public string id;
            public string username;
            public string status;
            public string avatar_url;
            /// <summary>
            /// Filled by DownloadAvatar; stays null until a download succeeds.
            /// </summary>
            public Texture avatarTexture = null;

            /// <summary>
            /// Skips the request when a texture is already cached, so members picked again by
            /// GetMembers reuse it; on a failed request the error is logged and the texture stays
            /// null, letting a later call retry.
            /// </summary>
            public async UniTask DownloadAvatar()
            {
                if (avatarTexture != null) return;
                
                var req = UnityWebRequestTexture.GetTexture(avatar_url);
                await req.SendWebRequest();

                if (req.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log(req.error);
                    return;
                }

                avatarTexture = ((DownloadHandlerTexture)req.downloadHandler).texture;
            }
        }

        public class DiscordServerData
        {
            public int approximate_member_count;
            public int approximate_presence_count;
        }

        public class DiscordWidgetData
        {
            public List<DiscordMemberData> members;
        }

        public List<DiscordMemberData> membersData;

        /// <summary>
        /// -1 marks counts that have not been fetched yet; they change only when the invite
        /// response deserializes to a non-null object.
        /// </summary>
        public int totalMembersCount = -1;
        public int activeMembersCount = -1;

        private bool isInitialized;

        public bool IsInitialized => isInitialized;

        public async UniTask Init()
        {
            CacheServerData();
        }

        private async UniTask CacheServerData()
        {
            try
            {
                // with_counts=true asks the invite endpoint to include the approximate member and
                // presence counts read below.
                const string targetUrl = "https://discord.com/api/invites/YOUR_INVITE_CODE?with_counts=true";
                using var request = UnityWebRequest.Get(targetUrl);
                using var handler = new DownloadHandlerBuffer();

                request.downloadHandler = handler;
                request.disposeDownloadHandlerOnDispose = true;
                request.SetRequestHeader("Content-Type", "application/json");

                await request.SendWebRequest();

                var serverData = JsonPlugin.FromJson<DiscordManager.DiscordServerData>(request.downloadHandler.text); 
                request.Dispose();

                if (serverData != null)
                {
                    totalMembersCount = serverData.approximate_member_count;
                    activeMembersCount = serverData.approximate_presence_count;
                    isInitialized = true;
                }
            }
            catch
            {
                // Any exception in the request or parsing ends here with a warning, leaving the
                // counts at -1 and IsInitialized false.
                Debug.LogWarning("Couldn't fetch Discord server data.");
            }
        }

        private async UniTask CacheWidgetData()
        {
            const string targetUrl = "https://discordapp.com/api/guilds/YOUR_GUILD_ID/widget.json";
            using var request = UnityWebRequest.Get(targetUrl);
            using var handler = new DownloadHandlerBuffer();
            
            request.downloadHandler = handler;
            request.disposeDownloadHandlerOnDispose = true;
            request.SetRequestHeader("Content-Type", "application/json");

            await request.SendWebRequest();

            var widgetData = JsonPlugin.FromJson<DiscordManager.DiscordWidgetData>(request.downloadHandler.text);
            request.Dispose();

            // A successful parse replaces the whole member list; a null result keeps the previous
            // list.
            if (widgetData != null)
            {
                membersData = widgetData.members;
            }
        }

        public async UniTask<List<DiscordManager.DiscordMemberData>> GetMembers(int count)
        {
            System.Random rnd = new System.Random();
            // Sorting by a fresh random key shuffles the list; Take returns fewer than count
            // members when the list is shorter, and none when count is zero or negative.
            var members = membersData.OrderBy(x => rnd.Next()).Take(count).ToList();

            // Avatars download one after another, so the list is returned only after every request
            // has finished or failed.
            foreach (var member in members)
            {
                await member.DownloadAvatar();
            }

            return members;
        }
    }
}
