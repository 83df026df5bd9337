/*
 * Writes a localized string into a TextMeshPro text. While the component is enabled, UpdateString
 * is subscribed to the LocalizedString's change event; it wraps each value with optional prefix
 * and suffix and, when useTextAligner is set, slants multi-line text with TextAligner.
 * SetReference and SetTable retarget the string and fetch the text component from this GameObject
 * again.
 */
namespace DRIVE.Utils.UI {
	using UnityEngine;
	using UnityEngine.Localization;
	using TMPro;
	using Sirenix.OdinInspector;
	using UnityEngine.Localization.Components;
	
	public class LocalizeTMPText : LocalizedMonoBehaviour {
		public TextMeshProUGUI tmpComponent;
		public bool useTextAligner;

		public string prefixText;
		public string suffixText;

		/// <summary>
		/// When no text component is assigned, one on the same GameObject is used.
		/// </summary>
		void Awake() {
			if (tmpComponent == null) {
				TryGetComponent(out tmpComponent);
			}

			if (tmpComponent == null) {
				TryGetComponent(out tmpComponent);
			}
		}

		[SerializeField]
		LocalizedString stringReference = new LocalizedString();
		
		protected void OnEnable() => stringReference.StringChanged += UpdateString;
		protected void OnDisable() => stringReference.StringChanged -= UpdateString;
		private void OnDestroy() => stringReference.StringChanged -= UpdateString;
		/// <summary>
		/// Inspector edits ask the LocalizedString to refresh, so the change reaches UpdateString
		/// through the subscribed event.
		/// </summary>
		private void OnValidate() => RefreshString();

		/// <summary>
		/// Prefix and suffix are each joined with one space and added only when IsNOTNullOrEmpty
		/// passes for them; value "5" with prefix "x" and suffix "y" becomes "x 5 y".
		/// </summary>
		void UpdateString(string value) {
			if (suffixText.IsNOTNullOrEmpty()) {
				value += " " + suffixText; 
			}

			if (prefixText.IsNOTNullOrEmpty()) {
				value = prefixText + " " + value; 
			}
			
			tmpComponent.text = value;
			TryAlignText();
		}

		void TryAlignText() {
			if (useTextAligner) {
				// The mesh is rebuilt first so that textInfo.lineCount reflects the text just
				// assigned.
				tmpComponent.ForceMeshUpdate();
			} else {
				return;
			}

			// Text on a single line is left unslanted, which also keeps GetAlignedVersionOfText
			// from dividing by a line count of zero.
			if (tmpComponent.textInfo.lineCount <= 1) {
				return;
			} 

			var tmpSize = tmpComponent.rectTransform.rect.size;
			// The extra margin is height × tan(10°); for example, text 100 px high gets about 17.6
			// px.
			var margin = tmpSize.y * Mathf.Tan(TextAligner.Alpha);

			// Widening the right margin (z) makes TextMeshPro break lines with room left for the
			// slant offsets. The margin is restored afterwards so it does not grow on every
			// update.
			tmpComponent.margin = new Vector4(
				tmpComponent.margin.x, 
				tmpComponent.margin.y, 
				tmpComponent.margin.z + margin, 
				tmpComponent.margin.w
				);
			tmpComponent.ForceMeshUpdate();
			// The aligner reads line breaks from the mesh rebuilt with the widened margin.
			tmpComponent.GetAlignedVersionOfText();
			tmpComponent.margin = new Vector4(
				tmpComponent.margin.x, 
				tmpComponent.margin.y, 
				tmpComponent.margin.z - margin, 
				tmpComponent.margin.w
				);
		}

		void RefreshString() => stringReference.RefreshString();

		public void SetReference(string tableReference, string tableEntryReference) {
			stringReference.SetReference(tableReference, tableEntryReference);
			tmpComponent = GetComponent<TextMeshProUGUI>();
		}
		
		public void SetTable(string tableReference) {
			stringReference.TableReference = tableReference;
			tmpComponent = GetComponent<TextMeshProUGUI>();
		}
	}


}
