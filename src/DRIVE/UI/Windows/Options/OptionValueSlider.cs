/*
 * Shows a Slider's numeric value as text, either as the raw value or scaled by
 * floatValueMultiplier with two decimals. Awake takes the range from the serialized minValue and
 * maxValue. Init sets the start value, registers the text update and draws it once. Owners can
 * attach their own value handlers through AddListener, but OnDisable removes those along with the
 * text update. Selection changes only the accent color of the label and the value.
 */
using Cysharp.Threading.Tasks;
using DRIVE.PhotoMode.Utils;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Localization;

namespace DRIVE.UI.Windows.Options
{
	public class OptionValueSlider : MonoBehaviour, ISelectHandler, IDeselectHandler
	{
		[SerializeField] public Slider slider;

		[SerializeField] float floatValueMultiplier = 0.1f;

		[SerializeField] float maxValue = 100;

		public Color selectedAccentColor = new Color(1f, 1f, 1f, 1f);

		public Color notSelectedAccentColor = new Color(1f, 1f, 1f, 1f);

		[Header("Visual Components")]
		[SerializeField] private TMP_Text valueText;
		
		[SerializeField] private bool floatValue = false;

		[SerializeField] private TMP_Text sectionText;

		[SerializeField] float minValue = 0;
		private LocalizedString localizedString;

		private bool isSelected = false;

		public Selectable Selectable
		{
			get
			{
				return slider;
			}
		}

		void Awake()
		{
			// Always uses the Slider on this GameObject, replacing any serialized reference.
			this.slider = GetComponent<Slider>();
			slider.minValue = minValue;
			slider.maxValue = maxValue;
			slider.onValueChanged.RemoveAllListeners();
		}

		/// <summary>
		/// Sets the value before registering UpdateOption, then draws the text explicitly once.
		/// </summary>
		public void Init(float index)
		{
			slider.value = index;
			slider.onValueChanged.AddListener(UpdateOption);

			UpdateOption(index);
		}

		public void UpdateOption(float index)
		{
			// Example: with floatValue set, a slider value of 15 and a multiplier of 0.1 give
			// "1.50". Without floatValue, the value is printed unformatted.
			valueText.text = floatValue ? (index * floatValueMultiplier).ToString("F2") : $"{index}";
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
		
		private void UpdateColors()
		{
			sectionText.color = GetAccentColor();
			valueText.color = GetAccentColor();
		
			UpdateOption(slider.value);
		}
		
		/// <summary>
		/// Removes every value listener, including those added through AddListener, so the owner
		/// must add them again after the slider is re-enabled.
		/// </summary>
		private void OnDisable()
		{
			isSelected = false;
			slider.onValueChanged.RemoveAllListeners();
		}

		public void RemoveAllListeners()
		{
			slider.onValueChanged.RemoveAllListeners();
		}

		public void AddListener(UnityEngine.Events.UnityAction<float> action)
		{
			slider.onValueChanged.AddListener(action);
		}
	}
}
