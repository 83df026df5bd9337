/*
 * At start, activates offGameObject when the saved motion blur preference is off, with on as the
 * default, or when the quality level is 0 or lower. Otherwise its scene state is left as it is.
 */
using UnityEngine;

public class MotionBlurController : MonoBehaviour
{
    #region SerializedFields

    [SerializeField] private GameObject offGameObject;

    #endregion

    #region UnityMethods

    void Start()
    {
        var motionblurActive = PlayerPrefs.GetInt("settings:motionBlur", 1) == 1;

        if (!motionblurActive ||
            QualitySettings.GetQualityLevel() <= 0)
        {
            offGameObject.SetActive(true);
        }
    }

    #endregion

    #region Methods

    public void ToggleMotionBlur(bool active)
    {
        // Inverted: turning blur on hides offGameObject.
        offGameObject.SetActive(!active);
    }

    #endregion
}
