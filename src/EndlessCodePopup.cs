/*
 * Shows a popup with a redeem code for the player, fetched from a web endpoint and then cached in
 * PlayerPrefs under a fixed key. Flow reads the cached code, or starts a coroutine request keyed
 * by the profile entity ID, and then shows the popup. It shows either the code or a login error,
 * depending on PlayFab initialization and login state, and runs an event loop until left. The
 * request posts the player ID with a SHA-256 hex digest and turns a successful reply into four
 * dash-separated groups. Confirm and the code button copy the code to the system clipboard.
 */
using DG.Tweening;
using Cysharp.Threading.Tasks;
using DRIVE.UI.Buttons.Core;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.PlayFab.Services.Profile;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DRIVE.Utils;
using DRIVE.UI.Core;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.PlayFab.Core;
using UnityEngine.Localization;
using TMPro;
using System.Collections;
using UnityEngine.Networking;
using System;
using System.Security.Cryptography;
using System.Text;
using DRIVE.Managers;
using DRIVE.PlayFab.Services.Authentication;


public class EndlessCodePopup : ScreenSingleton<EndlessCodePopup, VoidC>
{
    /// <summary>
    /// PlayerPrefs key for the formatted code; once it is set, later openings skip the web request.
    /// </summary>
    private readonly string endlessSaveCode = "endless-redeem-code-001";

    [SerializeField] 
    private Button backButton;

    [SerializeField] 
    private Button confirmButton;

    [SerializeField] 
    private Image backgroundImage;

    [SerializeField] 
    private RectTransform photoContainer;

    [SerializeField] 
    private Vector3 startPosition;

    [SerializeField] 
    private Vector3 endPosition;

    [SerializeField] 
    private float moveInDuration;

    [SerializeField] 
    private Ease easingType;

    [SerializeField]
    private RectTransform outputMessageContent;

    [SerializeField]
    private TMP_Text codeText;

    [SerializeField]
    private GameObject loginError;

    private LocalizedString outputMessageString;
    private LocalizedString titleString;
    private LocalizedString descriptionString;

    [SerializeField]
    private Button codeButton;

    /// <summary>
    /// Null while a request is pending or after it failed; CopyCodeToClipboard and the confirm
    /// handler both treat null or empty as having no code.
    /// </summary>
    string targetPromoCode;

    private void Awake()
    {
        Insta.Init(this);

        backButton.onClick.AddListener(() => controller.RaiseEvent(new GoBackEvent()));
        confirmButton.onClick.AddListener(() => controller.RaiseEvent(new ConfirmEvent()));

        codeButton.onClick.AddListener(CopyCodeToClipboard);
    }

    public async UniTask Flow()
    {
        if(PlayerPrefs.HasKey(endlessSaveCode))
        {
            //if saved
            targetPromoCode = PlayerPrefs.GetString(endlessSaveCode);
            codeText.text = targetPromoCode ?? "";
        }
        else
        {
            //request
            targetPromoCode = null;
            codeText.text = "Loading...";
            // Starts the request without waiting, so the popup opens on the loading text and the
            // coroutine replaces it when the reply arrives.
            GenerateCode(PFService.Get<ProfileService>().EntityID);
        }
                  
        Show();

        // Only the visibility of the code text and the login error depends on this check; the
        // request above is started either way.
        if (MonoBehaviourSingleton<PlayFabManager>.Get.IsInitialized && PFService.Get<AuthService>().IsLoggedIn)
        {
            codeText.gameObject.SetActive(true);
            loginError.SetActive(false);
        }
        else
        {
            codeText.gameObject.SetActive(false);
            loginError.SetActive(true);
        }
        
        outputMessageContent.sizeDelta = new Vector2(outputMessageContent.sizeDelta.x, 0f);

        var eventLoop = new EventLoop("Endless Code Popup", this);
        InitializeHandlers(eventLoop);

        AnimatePopup();

        await controller.RunLoop(eventLoop);

        Hide();
    }

    protected override void InitializeHandlers(EventLoop eventLoop)
    {
        base.InitializeHandlers(eventLoop);

        eventLoop.AddHandler<ConfirmEvent>(async e =>
        {
            //copy or close
            if (string.IsNullOrEmpty(targetPromoCode) || GUIUtility.systemCopyBuffer.Equals(targetPromoCode))
            {
                controller.EnqueueEvent(new GoBackEvent());
            }
            else
            {
                CopyCodeToClipboard();
            }
        });
    }

    public void GenerateCode(string playerId)
    {
        StartCoroutine(GetGeneratedCode(playerId));
    }

    private IEnumerator GetGeneratedCode(string playerId)
    {
        WWWForm form = new WWWForm();
        
        // A null ID is sent as an empty string so both the form field and the hash input have a
        // value.
        if(playerId == null)
        {
            playerId = "";
        }

        form.AddField("player_id", playerId);
        // The secret field is the 64-character lowercase hex SHA-256 of the player ID followed by
        // a fixed suffix.
        form.AddField("secret", GetHashSha256(playerId + "_YOUR_SHARED_SECRET"));

        using (UnityWebRequest webRequest = UnityWebRequest.Post("https://codes.example/rally_code_redeem.php", form))
        {
            yield return webRequest.SendWebRequest();
            // On a transport or HTTP failure the error text replaces the loading text and nothing
            // is cached, so the next opening requests again.
            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                codeText.text = webRequest.error;
            }
            else
            {
                WebResult result = JsonUtility.FromJson<WebResult>(webRequest.downloadHandler.text);

                // The reply is JSON with error and text fields; "OK" in error marks success, and
                // any other value puts text on screen as a message.
                if(result.error == "OK")
                {
                    // Splits the first 16 characters into groups of four and upper-cases them,
                    // e.g. "abcd1234efgh5678" becomes "ABCD-1234-EFGH-5678". The text must hold at
                    // least 16 characters for these Substring calls.
                    string tempCode = result.text.Substring(0, 4);
                    tempCode += "-";
                    tempCode += result.text.Substring(4, 4);
                    tempCode += "-";
                    tempCode += result.text.Substring(8, 4);
                    tempCode += "-";
                    tempCode += result.text.Substring(12, 4);
                    tempCode = tempCode.ToUpper();
                    targetPromoCode = tempCode;
                    codeText.text = tempCode;
                    // Only a formatted code is cached, so error replies are never stored.
                    PlayerPrefs.SetString(endlessSaveCode, tempCode);
                }
                else
                {
                    codeText.text = result.text;
                }
            }
        }
    }

    /// <summary>
    /// Field names must match the JSON keys because JsonUtility maps public fields by name.
    /// </summary>
    public class WebResult
    {
        public string error, text;
    }

    private void CopyCodeToClipboard()
    {
        // Returns quietly while the code is loading or after a failure, so neither the button nor
        // confirm copies the loading or error text.
        if (string.IsNullOrEmpty(targetPromoCode))
        {
            return;
        }

        GUIUtility.systemCopyBuffer = targetPromoCode;
        // Reveals the confirmation area by growing it to 80 height; Flow resets it to zero on each
        // opening.
        outputMessageContent.DOSizeDelta(new Vector2(outputMessageContent.sizeDelta.x, 80f), 0.25f).SetEase(Ease.OutBack);
    }

    private void AnimatePopup()
    {
        // Resets the position and transparency before tweening, so each opening slides in and
        // fades to half opacity from the same start.
        photoContainer.localPosition = startPosition;
        backgroundImage.DOFade(0f, 0f);

        photoContainer.DOLocalMove(endPosition, moveInDuration).SetEase(easingType);
        backgroundImage.DOFade(0.5f, moveInDuration).SetEase(easingType);
    }

    /// <summary>
    /// Computes the SHA256 hash of the input text
    /// </summary>
    /// <param name="text">Text to have it's hash taken</param>
    /// <returns>Hashed text</returns>
    public static string GetHashSha256(string text)
    {
        // Hashes the UTF-8 bytes and appends each of the 32 hash bytes as two lowercase hex
        // digits, giving 64 characters, e.g. byte 10 becomes "0a".
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        SHA256Managed hashstring = new SHA256Managed();
        byte[] hash = hashstring.ComputeHash(bytes);
        string hashString = string.Empty;
        foreach (byte x in hash)
        {
            hashString += String.Format("{0:x2}", x);
        }
        return hashString;
    }

    // EVENTS
    private class ConfirmEvent : IEvent { };
}
