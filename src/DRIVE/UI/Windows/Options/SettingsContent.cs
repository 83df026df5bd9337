/*
 * Abstract base for a settings page. Subclasses supply Load, Init and the first selectable
 * element, while Show and Hide only toggle the GameObject. Overrides of Show should call the base
 * method so the page is active before it fills itself, as QualitySettingsContent does.
 */
using Cysharp.Threading.Tasks;
using DRIVE.PhotoMode.Utils;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using UnityEngine.Localization.Components;

namespace DRIVE.UI.Windows.Options
{
    [System.Serializable]
	public abstract class SettingsContent : MonoBehaviour
	{
		public abstract void Load();

		public abstract void Init();

		public abstract Selectable GetSelectableElement();

		public virtual void Show()
		{
			gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
