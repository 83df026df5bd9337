/*
 * Recolors an option row's label and key-cap image when the row is selected or hovered, and passes
 * click listeners through to its Button. Selection from navigation and pointer hover both go
 * through OnSelect and OnDeselect, so either kind of focus gives the same accent color. Disabling
 * the object clears the selected state and restores the unselected color.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;
 using DRIVE;
 using DRIVE.StoreSDKWrapper.Steam;
using TMPro;
using UnityEngine.Events;

namespace DRIVE.UI.Windows.Options
{
	public class OptionButton : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField] Button button;

		public Color selectedAccentColor = new Color(1f, 1f, 1f, 1f);

		public Color notSelectedAccentColor = new Color(1f, 1f, 1f, 1f);

		[Header("Visual Components")]
		public TMP_Text sectionText;
		[SerializeField] Image keyCapImage;

		private bool isSelected = false;

		public Selectable Selectable
		{
			get
			{
				return button;
			}
		}

		/// <summary>
		/// Always takes the Button on this GameObject, even if one was assigned in the Inspector,
		/// and drops every existing click listener so that only handlers added through AddListener
		/// run.
		/// </summary>
		void Awake()
		{
			this.button = GetComponent<Button>();
			this.button.onClick.RemoveAllListeners();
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
			keyCapImage.color = GetAccentColor();
		}

		public void RemoveAllListeners()
		{
			button.onClick.RemoveAllListeners();
		}
		
		public void AddListener(UnityAction action)
		{
			button.onClick.AddListener(action);
		}

		/// <summary>
		/// Resets the color when the row is hidden, so a row hidden while highlighted does not
		/// reappear with the accent color.
		/// </summary>
		private void OnDisable()
		{
			isSelected = false;
			UpdateColors();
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
