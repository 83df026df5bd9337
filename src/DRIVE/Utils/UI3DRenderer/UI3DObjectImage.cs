/*
 * Provides an Image whose explicit layout implementation reports zero minimum and preferred size,
 * flexible size 1 on both axes, and priority -1. Layout groups therefore stretch it into spare
 * space, while any layout element on the same object with a higher priority overrides these
 * values.
 */
namespace DRIVE.Utils.UI3DRenderer {
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	public class UI3DObjectImage : Image, ILayoutElement {
		/// <summary>
		/// The calculate methods stay empty because every reported value is constant.
		/// </summary>
		void ILayoutElement.CalculateLayoutInputHorizontal() { }
		void ILayoutElement.CalculateLayoutInputVertical() { }
		float ILayoutElement.flexibleHeight { get { return 1; } }
		float ILayoutElement.flexibleWidth { get { return 1; } }
		int ILayoutElement.layoutPriority { get { return -1; } }
		float ILayoutElement.minHeight { get { return 0; } }
		float ILayoutElement.minWidth { get { return 0; } }
		float ILayoutElement.preferredHeight { get { return 0; } }
		float ILayoutElement.preferredWidth { get { return 0; } }
	}
}
