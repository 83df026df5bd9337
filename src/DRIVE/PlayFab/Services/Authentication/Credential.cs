/*
 * Stores one login credential on the device as a JSON file with a fixed name, read and written
 * through DeviceStorage. The credential classes share a BaseCredential base. Each sets its type
 * field in its constructor, so the stored JSON records which kind it is. Saving any credential
 * replaces the one stored before. Get deserializes into whatever type the caller asks for.
 */
using System;
using DRIVE.PlayFab.Utils;
using PlayFab.ClientModels;
using UnityEngine;

namespace DRIVE.PlayFab.Services.Authentication
{
    public abstract class Credential
    {
        /// <summary>
        /// One fixed key means only one credential is stored at a time.
        /// </summary>
        const string CredentialKey = "Credential.json";

        public static void Save<T>(T credential) where T : BaseCredential
        {
            if (credential == null)
            {
                // A null credential is rejected with an exception and is not written.
                throw new ArgumentNullException(nameof(credential));
            }

            DeviceStorage.SaveJsonToDisk(credential, CredentialKey);
        }
        public static T Get<T>() where T : BaseCredential
        {
            // What happens when no file exists is up to DeviceStorage. Callers can check Exist
            // first.
            return DeviceStorage.GetJsonFromDisk<T>(CredentialKey);
        }

        public static void Clear()
        {
            DeviceStorage.Delete(CredentialKey);
        }

        public static bool Exist()
        {
            return DeviceStorage.FileExists(CredentialKey);
        }
    }  

    [System.Serializable]
    public class BaseCredential
    {
        /// <summary>
        /// Tells which login method the stored fields belong to.
        /// </summary>
        public CredentialType type;
    }

    [System.Serializable]
    public class DeviceIDCredential : BaseCredential
    {
        public string deviceID;
        /// <summary>
        /// Setting the type in each constructor means a new credential is already tagged before it
        /// is saved.
        /// </summary>
        public DeviceIDCredential()
        {
            type = CredentialType.DeviceID;
        }
    }

    [System.Serializable]
    public class CustomIDCredential : BaseCredential
    {
        public string customID;
        public CustomIDCredential()
        {
            type = CredentialType.CustomID;
        }
    }

    /// <summary>
    /// Password credential.
    /// </summary>
    [System.Serializable]
    public class PasswordCredential : BaseCredential
    {
        public string mail;
        public string password;
        public string username;
        public PasswordCredential()
        {
            type = CredentialType.Password;
        }
    }

    /// <summary>
    /// Google credential.
    /// </summary>
    [System.Serializable]
    public class GoogleCredential : BaseCredential
    {
        public string authCode;
        public GoogleCredential()
        {
            type = CredentialType.Google;
        }
    }

    /// <summary>
    /// Facebook credential.
    /// </summary>
    [System.Serializable]
    public class FacebookCredential: BaseCredential
    {
        public string accessToken;
        public FacebookCredential()
        {
            type = CredentialType.Facebook;
        }
    }

    /// <summary>
    /// Steam credential.
    /// </summary>
    [System.Serializable]
    public class SteamCredential : BaseCredential
    {
        public string steamTicket;
        public SteamCredential()
        {
            type = CredentialType.Steam;
        }
    }

    /// <summary>
    /// Apple credential.
    /// </summary>
    [System.Serializable]
    public class AppleCredential : BaseCredential
    {
        public string identityToken;
        public AppleCredential()
        {
            type = CredentialType.Apple;
        }
    }

    /// <summary>
    /// OpenID credential.
    /// </summary>
    [System.Serializable]
    public class OpenIDCredential : BaseCredential
    {
        public string connectionID;
        public string idToken;
        public OpenIDCredential()
        {
            type = CredentialType.OpenID;
        }
    }

    /// <summary>
    /// Playstation credential.
    /// </summary>
    [System.Serializable]
    public class PlaystationCredential : BaseCredential
    {
        public string authCode;
        public int? issuerId;
        public string redirectUri;
        public PlaystationCredential()
        {
            type = CredentialType.Playstation;
        }
    }

}
