/*
 * Wraps a window's Canvas. Visibility and sorting order are read from that canvas, and SetActive
 * toggles the canvas object rather than this one.
 */
using UnityEngine;

namespace DRIVE.UI.Core {
    [RequireComponent(typeof(AlignZ))]
    [RequireComponent(typeof(UIOrderedElement))]
    public sealed class UIWindow : MonoBehaviour {
        public Canvas canvasObject;
        public bool Visible    => canvasObject.gameObject.activeSelf;
        public int  SortingOrder => canvasObject.sortingOrder;
        public void SetActive(bool value) => canvasObject.gameObject.SetActive(value);
    }

    [DisallowMultipleComponent]
    class UIOrderedElement : MonoBehaviour {
    }
}
