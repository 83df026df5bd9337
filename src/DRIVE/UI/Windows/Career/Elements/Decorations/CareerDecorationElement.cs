/*
 * Randomizes one decoration's look when it wakes or when Init is called again. It activates the
 * object, optionally turns it about a set axis, picks a sprite for the image, and leaves only one
 * listed child active.
 */
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Elements.Decorations
{
    public class CareerDecorationElement : MonoBehaviour
    {
        [SerializeField]
        private Image image;

        [SerializeField]
        private bool rotationRandomized;

        [SerializeField]
        private Vector2 rotationRange;

        [SerializeField]
        private Vector3 rotationAxis;

        [SerializeField]
        private System.Collections.Generic.List<Sprite> sprites = new System.Collections.Generic.List<Sprite>();

        [SerializeField]
        private System.Collections.Generic.List<GameObject> childObjects = new System.Collections.Generic.List<GameObject>();

        private void Awake()
        {
          Init();
        }

        public void Init()
        {
          gameObject.SetActive(true);
          
          if (rotationRandomized) {
            // The angle is drawn between rotationRange.x and rotationRange.y and scales the axis,
            // so range (-15, 15) with axis (0, 0, 1) turns Z somewhere in that span and leaves X
            // and Y at zero.
            transform.localEulerAngles = Random.Range(rotationRange.x, rotationRange.y) * rotationAxis;
          }

          if (sprites.Count > 0) {
            if (image != null) {
              image.sprite = sprites.PickRandom();
            }
          }
          
          if (childObjects.Count > 0) {
            // Every child is hidden first, so a repeated Init never leaves two variants showing.
            foreach (GameObject childObject in childObjects) {
              childObject.SetActive(false);
            }
            
            childObjects.PickRandom().SetActive(true);
          }
        }
    }
}
