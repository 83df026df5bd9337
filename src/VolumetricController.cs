/*
 * Hides volumeObject at start unless the saved volumetric-light preference is on and the quality
 * level is exactly 2. The preference defaults to off on Steam Deck and on elsewhere.
 * ToggleVolumetric applies later changes directly.
 */
using UnityEngine;

public class VolumetricController : MonoBehaviour
{
    #region SerializedFields

    [SerializeField] private GameObject volumeObject;

    #endregion

    #region UnityMethods

    private void Start()
    {
        bool onlydesktop = true;
        if (DRIVE.StoreSDKWrapper.Steam.SteamManager.IsSteamdeck)
        {
            onlydesktop = false;
        }
        else
        {
            onlydesktop = true;
        }
        var volumeActive = PlayerPrefs.GetInt("settings:volumetricLight", onlydesktop == false ? 0 : 1) == 1;

        // Any other quality index, higher or lower, hides the volume.
        if (!volumeActive || 
            QualitySettings.GetQualityLevel() != 2)
        {
            volumeObject.SetActive(false);
        }

    }

    #endregion

    #region Methods

    public void ToggleVolumetric(bool active)
    {
        volumeObject.SetActive(active);
    }

    #endregion
}
