/*
 * Builds resolution, refresh rate and full screen mode selectors from the modes the screen
 * reports, applies choices through Screen, and stores them in PlayerPrefs. Resolutions and refresh
 * rates are saved as indices into lists rebuilt from Screen.resolutions, so a saved index only
 * means the same mode while the reported list is unchanged. Init fills both lists, validates the
 * saved indices and applies them at startup; Show rebuilds the sliders and Load positions them.
 * Refresh rates depend on the current resolution, so every resolution change rebuilds the rate
 * list and resets the rate to its default.
 */
using static DRIVE.PhotoMode.Utils.TextSlider;
using DRIVE.Utils;
using DRIVE.Utils.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Options
{
    public class DisplaySettingsContent : SettingsContent
    {
        [SerializeField]
        private OptionSlider resolutionsSlider;
        [SerializeField]
        private OptionSlider refreshRateSlider;
        [SerializeField]
        private OptionSlider fullscreenModeSlider;

        /// <summary>
        /// Unique width×height pairs in Screen.resolutions order; resolutionOptions holds the
        /// matching "WxH" labels at the same indices.
        /// </summary>
        private List<Vector2Int> resolutions = new List<Vector2Int>();
        private List<string> resolutionOptions = new List<string>();
        private Vector2Int currentResolution;
        /// <summary>
        /// Distinct refresh rates offered for currentResolution, with "NHz" labels at the same
        /// indices in refreshRateOptions.
        /// </summary>
        private List<RefreshRate> refreshRates = new List<RefreshRate>();
        private List<string> refreshRateOptions = new List<string>();
        private RefreshRate currentRefreshRate;

        /// <summary>
        /// Full screen mode choices in slider order: 0 is exclusive, 1 is full screen window, 2 is
        /// windowed.
        /// </summary>
        public FullScreenMode[] fullScreenOptions = new FullScreenMode[]
        {
        FullScreenMode.ExclusiveFullScreen,
        FullScreenMode.FullScreenWindow,
        FullScreenMode.Windowed
        };

        public override void Show()
        {
            base.Show();
            // The sliders are built from lists that Init fills, so Init must have run before Show.
            InitializeResolutionsSlider();
            InitializeRefreshRatesSlider();

            Load();
        }

        public override void Load()
        {
            var resolutionsValue = PlayerPrefs.GetInt("settings:resolution", GetDefaultResolution());
            resolutionsSlider.Init(resolutionsValue);

            var refreshRatesValue = PlayerPrefs.GetInt("settings:refreshRate", GetDefaultRefreshRate());
            refreshRateSlider.Init(refreshRatesValue);

            // The default is the current mode's enum value. The clamp keeps the slider within the
            // three entries.
            var fullscreenModeValue = PlayerPrefs.GetInt("settings:fullscreenMode", (int)Screen.fullScreenMode);
            fullscreenModeValue = Mathf.Clamp(fullscreenModeValue, 0, fullScreenOptions.Length - 1);
            fullscreenModeSlider.Init(fullscreenModeValue);

        }

        public override void Init()
        {
            InitializeResolutions();

            bool newSettings = false;
            // While the "settings:newDisplayFirst" key is absent (the first start), saved display
            // indices are overwritten with the current screen's values; the key is then set.
            if (!PlayerPrefs.HasKey("settings:newDisplayFirst"))
                newSettings = true;
            PlayerPrefs.SetInt("settings:newDisplayFirst", 1);

            // A saved index outside the current list falls back to the current screen size, and
            // that index is saved in its place.
            var resolutionIndex = PlayerPrefs.GetInt("settings:resolution", GetDefaultResolution());
            if (newSettings || resolutionIndex < 0 || resolutionIndex >= resolutions.Count)
            {
                resolutionIndex = GetDefaultResolution();
                PlayerPrefs.SetInt("settings:resolution", resolutionIndex);
            }
            currentResolution = resolutions[resolutionIndex];

            // Must run after currentResolution is set, because the rate list is filtered by it.
            InitializeRefreshRates();

            int refreshRateIndex = PlayerPrefs.GetInt("settings:refreshRate", GetDefaultRefreshRate());
            if (newSettings || refreshRateIndex < 0 || refreshRateIndex >= refreshRates.Count)
            {
                refreshRateIndex = GetDefaultRefreshRate();
                PlayerPrefs.SetInt("settings:refreshRate", refreshRateIndex);
            }
            currentRefreshRate = refreshRates[refreshRateIndex];

            // The full screen mode comes from settings too, saved as the engine enum's value.
            Screen.SetResolution(currentResolution.x, currentResolution.y, (FullScreenMode)PlayerPrefs.GetInt("settings:fullscreenMode", (int)Screen.fullScreenMode), currentRefreshRate);
        }

        public override Selectable GetSelectableElement()
        {
            return resolutionsSlider.slider;
        }

        /// <summary>
        /// An out-of-range index selects the last entry. Order matters here: currentResolution is
        /// set before the rate list is rebuilt, the rate is reset to the default for the new size,
        /// and UpdateRefreshRate finally applies both through Screen.SetResolution.
        /// </summary>
        public void UpdateResolution(int index)
        {
            if (index < 0 || index >= resolutions.Count)
            {
                index = resolutions.Count - 1;
            }
        
            currentResolution = resolutions[index];

            InitializeRefreshRates();

            int refreshRateIndex = GetDefaultRefreshRate();
            PlayerPrefs.SetInt("settings:refreshRate", refreshRateIndex);
            currentRefreshRate = refreshRates[refreshRateIndex];
            
            // Rebuilds the refresh rate slider so its options match the new resolution.
            InitializeRefreshRatesSlider();

            PlayerPrefs.SetInt("settings:resolution", index);
            UpdateRefreshRate(refreshRateIndex);
        }

        public void UpdateRefreshRate(int index)
        {
            if (index < 0 || index >= refreshRates.Count)
            {
                index = refreshRates.Count - 1;
            }

            currentRefreshRate = refreshRates[index];
            // Applies the stored resolution with this rate and keeps the current full screen mode.
            Screen.SetResolution(currentResolution.x, currentResolution.y, Screen.fullScreenMode, currentRefreshRate);
            PlayerPrefs.SetInt("settings:refreshRate", index);
        }

        public void UpdateFullscreenMode(int index)
        {
            // Only the upper end is capped; for example, 5 becomes 2 (windowed).
            int modeIndex = Mathf.Min(index, fullScreenOptions.Length - 1);
            Screen.fullScreenMode = fullScreenOptions[modeIndex];
            PlayerPrefs.SetInt("settings:fullscreenMode", (int)Screen.fullScreenMode);
        }

        public void UpdateFullscreen(bool value)
        {
            Screen.fullScreen = value;
            PlayerPrefs.SetInt("settings:fullscreen", Screen.fullScreen ? 1 : 0);
        }

        //RESOLUTIONS
        private void InitializeResolutions()
        {
            // Screen.resolutions has one entry per size and rate, so a size repeats once for each
            // rate, and Contains keeps only its first entry. Example: 1920×1080 at 60 Hz and at
            // 144 Hz yields a single "1920x1080".
            var resolutions = Screen.resolutions;

            resolutionOptions = new List<string>();
            this.resolutions = new List<Vector2Int>();
            for (int i = 0, iLength = resolutions.Length; i < iLength; i++)
            {
                var resolution = resolutions[i];
                Vector2Int resolutionVector2Int = new Vector2Int(resolution.width, resolution.height);

                if (!this.resolutions.Contains(resolutionVector2Int))
                {
                    this.resolutions.Add(resolutionVector2Int);
                    resolutionOptions.Add($"{resolutionVector2Int.x}x{resolutionVector2Int.y}");
                }
            }
        }

        /// <summary>
        /// Returns the index of the current window size in the list, or the last index when that
        /// size isn't listed; the result is -1 when the list is empty.
        /// </summary>
        private int GetDefaultResolution()
        {
            var currentRes = new Vector2Int(Screen.width, Screen.height);

            if (resolutions.Contains(currentRes))
            { 
                return resolutions.IndexOf(currentRes);
            }

            //higher resolutions list start from low ones so the max is the last ones
            return resolutions.Count - 1;
        }

        private void InitializeResolutionsSlider()
        {
            var options = new List<Option>();

            for (int i = 0; i < resolutionOptions.Count; i++)
            {
                // Copies the loop variable so each listener keeps its own index. The for variable
                // is shared by all iterations, so capturing i directly would give every option the
                // final value.
                int index = i;

                Option option = new Option()
                {
                    optionTitle = resolutionOptions[i],
                    optionEvent = new UnityEngine.Events.UnityEvent()
                };

                option.optionEvent.AddListener(() => UpdateResolution(index));

                options.Add(option);
            }

            resolutionsSlider.options = options.ToArray();
            resolutionsSlider.slider.maxValue = options.Count - 1;
        }

        //REFRESH RATES
        private void InitializeRefreshRates()
        {
            // Collects rates only from modes whose size equals currentResolution. Rates are
            // compared exactly, so 59.94 Hz and 60 Hz become separate entries even though both are
            // labelled "60Hz".
            var resolutions = Screen.resolutions;
            refreshRateOptions = new List<string>();
            refreshRates = new List<RefreshRate>();
            var currentRefreshRate = Screen.currentResolution.refreshRateRatio;

            //save possible RefreshRates for resolution
            for (int i = 0, iLength = resolutions.Length; i < iLength; i++)
            {
                var resolution = resolutions[i];
                Vector2Int resolutionVector2Int = new Vector2Int(resolution.width, resolution.height);

                if (currentResolution == resolutionVector2Int)
                {
                    var refreshRateOfResolution = resolution.refreshRateRatio;

                    if (!refreshRates.Contains(refreshRateOfResolution))
                    {
                        refreshRates.Add(resolution.refreshRateRatio);
                        refreshRateOptions.Add($"{Mathf.RoundToInt((float)resolution.refreshRateRatio.value)}Hz");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the display's current refresh rate in the list for
        /// currentResolution, or the last index when that rate isn't offered for it.
        /// </summary>
        private int GetDefaultRefreshRate()
        {
            var currentRefreshRate = Screen.currentResolution.refreshRateRatio;

            if (refreshRates.Contains(currentRefreshRate))
            {
                return refreshRates.IndexOf(currentRefreshRate);
            }

            //higher resolutions list start from low ones so the max is the last ones
            return refreshRates.Count - 1;
        }

        private void InitializeRefreshRatesSlider()
        {
            var options = new List<Option>();

            for (int i = 0; i < refreshRateOptions.Count; i++)
            {
                // The same per-iteration copy as in the resolutions slider.
                int index = i;

                Option option = new Option()
                {
                    optionTitle = refreshRateOptions[i],
                    optionEvent = new UnityEngine.Events.UnityEvent()
                };

                option.optionEvent.AddListener(() => UpdateRefreshRate(index));

                options.Add(option);
            }

            refreshRateSlider.options = options.ToArray();
            refreshRateSlider.slider.maxValue = options.Count - 1;
        }
    }
}
