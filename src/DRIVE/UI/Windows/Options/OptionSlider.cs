/*
 * Turns a Unity Slider into a stepped picker over the options array, with one integer slider
 * position per option. On each value change it shows the current option's title (localized or
 * raw), invokes that option's event, and tints the left and right arrows to show whether more
 * options lie in each direction. Awake fixes the range and clears value listeners. Init then sets
 * the value and registers UpdateOption, so Init must run after Awake and again after every
 * disable, because OnDisable removes the listener. Select and pointer state decide every accent
 * color.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using DRIVE;
using DRIVE.PhotoMode.Utils;
using DRIVE.Utils.Extensions;
using TMPro;
using UnityEngine.Localization;

namespace DRIVE.UI.Windows.Options
{
	public class OptionSlider : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField] public Slider slider;

		public Color selectedAccentColor = new Color(1f, 1f, 1f, 1f);

		public Color notSelectedAccentColor = new Color(1f, 1f, 1f, 1f);

		[SerializeField] private bool useLocalization = true;

		[Header("Visual Components")]
		[SerializeField] private TMP_Text valueText;

		[SerializeField] private TMP_Text sectionText;

		[SerializeField] private Image leftArrowImage;

		[SerializeField] private Image rightArrowImage;

		[SerializeField] private Button leftArrowButton;

		[SerializeField] private Button rightArrowButton;

		[Header("Slider Custom Options")]
		public TextSlider.Option[] options;
		private LocalizedString localizedString;

		private bool isSelected = false;

		void Awake()
		{
			if (slider == null)
			{
				this.slider = GetComponent<Slider >();
			}
			slider.minValue = 0;
			// One slider position per option: for example, 3 options give the range 0..2.
			slider.maxValue = options.Length - 1;
			slider.onValueChanged.RemoveAllListeners();
			
			if (leftArrowButton != null)
			{
				// The arrow buttons step the value by one. UpdateOption is also called directly,
				// so the text and arrows refresh even when no value-changed listener is
				// registered.
				leftArrowButton.onClick.AddListener(() =>
				{
					this.slider.value -= 1;
					UpdateOption(this.slider.value);
				});
			}

			if (rightArrowButton != null)
			{
				rightArrowButton.onClick.AddListener(() =>
				{
					this.slider.value += 1;
					UpdateOption(this.slider.value);
				});
			}
		}

		/// <summary>
		/// The value is set before the listener is added, so the assignment itself does not run
		/// UpdateOption. The explicit call that follows then shows the option and fires its event
		/// exactly once.
		/// </summary>
		public void Init(int index)
		{
			slider.value = index;
			slider.onValueChanged.AddListener(UpdateOption);

			UpdateOption(index);
		}

		/// <summary>
		/// The float value is truncated to an int to index options. A negative index or a null
		/// options array returns without any change.
		/// </summary>
		public void UpdateOption(float index)
		{
			if (options == null) { return; }
			if (index < 0) { return; }
			
			valueText.text = useLocalization ? localizedString.GetString(options[(int) index].optionTitle) : options[(int)index].optionTitle;

			options[(int) index].optionEvent?.Invoke();

			// Epsilon comparisons detect whether the float value sits exactly at either end of the
			// range.
			bool minVal = Mathf.Abs(slider.value - slider.minValue) < Mathf.Epsilon;
			bool maxVal = Mathf.Abs(slider.value - slider.maxValue) < Mathf.Epsilon;
			
			Color inactiveColor = GetInactiveColor();
			Color activeColor = GetAccentColor();

			UpdateArrowsColors(minVal, maxVal, inactiveColor, activeColor);
		}

		public void ForceUpdateOption()
		{
			
		}

		/// <summary>
		/// Trace with 3 options: at value 0 the left arrow is transparent and the right one is
		/// accented; at value 1 both are accented; at value 2 the left is accented and the right is
		/// transparent. With one option, value 0 is both min and max, and the isMaxVal branch runs
		/// last, so both arrows end up transparent.
		/// </summary>
		private void UpdateArrowsColors(bool isMinVal, bool isMaxVal, Color inactiveColor, Color activeColor)
		{
			if (isMinVal || isMaxVal)
			{
				if (isMinVal)
				{
					leftArrowImage.color = inactiveColor;
					rightArrowImage.color = activeColor;
				}
				if (isMaxVal)
				{
					if (options.Length == 1)
					{
						leftArrowImage.color = inactiveColor;
						rightArrowImage.color = inactiveColor;
					}
					else
					{
						leftArrowImage.color = activeColor;
						rightArrowImage.color = inactiveColor;
					}
				}
			}
			else
			{
				leftArrowImage.color = activeColor;
				rightArrowImage.color = activeColor;
			}
		}

		/// <summary>
		/// The accent color with alpha set to 0, which makes an arrow with no further options in
		/// its direction fully transparent.
		/// </summary>
		private Color GetInactiveColor()
		{
			var color = GetAccentColor();
			color.a = 0f;

			return color;
		}
		
		private Color GetAccentColor()
		{
			return isSelected ? selectedAccentColor : notSelectedAccentColor;
		}
		
		public void OnSelect(BaseEventData eventData)
		{
			isSelected = true;
			UpdateColors();
		}

		public void OnDeselect(BaseEventData eventData)
		{
			isSelected = false;
			UpdateColors();
		}
		
		/// <summary>
		/// Calls UpdateOption to recolor the arrows, which also invokes the current option's event
		/// again on every select and deselect.
		/// </summary>
		private void UpdateColors()
		{
			sectionText.color = GetAccentColor();
			valueText.color = GetAccentColor();
			
			UpdateOption(slider.value);
		}
		
		/// <summary>
		/// Unlike OptionButton, this does not recolor the row. It clears the value listeners, so
		/// Init has to be called again before the slider reacts to changes.
		/// </summary>
		private void OnDisable()
		{
			isSelected = false;
			slider.onValueChanged.RemoveAllListeners();
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			OnSelect(eventData);
		}
		
		public void OnPointerExit(PointerEventData eventData)
		{
			OnDeselect(eventData);
		}
	}
}
