/*
 * Holds the widgets for one achievement row; Init only fixes the progress slider to a 0 to 100
 * range, so progress values are expected on that scale.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Elements
{
    public class SingleAchievementElement : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text taskTitleText;

        [SerializeField]
        private Slider taskProgressSlider;

        [SerializeField]
        private TMP_Text taskProgressText;

        [SerializeField]
        private GameObject completionCheckmark;

        private LocalizedString titleString;

        private LocalizedString descriptionString;

        public void Init() {
        taskProgressSlider.minValue = 0f;
        taskProgressSlider.maxValue = 100f;
    }
    }
}
