/*
 * Builds a short diagnostic text when the assigned button is clicked and puts it on the system
 * clipboard. The text holds the label's text as the PlayFab id, whether Steam is initialized, and
 * the Steam persona name.
 */
using System.Text;
using DRIVE.StoreSDKWrapper.Steam;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.PlayFab
{
    public class CopyToClipboard : MonoBehaviour
    {
        #region [FIELDS]
        
        [SerializeField]
        private TMP_Text textField = null;
        [SerializeField]
        private Button button = null;

        #endregion 

        #region [METHODS]

        private void Awake()
        {
            // Clearing listeners first means only Copy runs on click, and any handlers set in the
            // Inspector are dropped.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(Copy);
        }

        private void Copy()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("PlayFabId: " + textField.text + "\n");
            builder.Append($"Steam: {SteamManager.Initialized}\n");
            builder.Append("Steam: " + SteamFriends.GetPersonaName() + "\n");
            
            GUIUtility.systemCopyBuffer = builder.ToString();
        }

        #endregion 
    }
}
