/*
 * Replaces whatever sits under this placement with one instance of a prefab picked from the list,
 * placed at the local origin, in both play mode and the editor.
 */
using DRIVE.Utils.Extensions;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Elements.Decorations
{
    public class CareerDecorationPlacementElement : MonoBehaviour
    {
        [SerializeField]
        private System.Collections.Generic.List<CareerDecorationElement> decorationElementPrefabs = new System.Collections.Generic.List<CareerDecorationElement>();

        private void Awake()
        {
            foreach (Transform child in transform) {
                if (Application.isPlaying) {
                    Destroy(child.gameObject);
                } else {
                    DestroyImmediate(child.gameObject);
                }
            }

            CareerDecorationElement decorationElement = Instantiate(decorationElementPrefabs.PickRandom(), transform);
            decorationElement.transform.localPosition = Vector3.zero;
            // In the editor the new instance gets no Awake of its own, so Init is run directly; in
            // play mode activation is enough because the instance's Awake calls Init.
            if (!Application.isPlaying) {
                decorationElement.Init();
            } else {
                decorationElement.gameObject.SetActive(true);
            }
        }
    }
}
