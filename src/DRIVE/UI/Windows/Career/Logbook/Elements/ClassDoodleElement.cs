/*
 * Tints every Image in the serialized list with one colour; an empty list changes nothing, and
 * Color32 converts implicitly to Color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook.Elements
{
    public class ClassDoodleElement : MonoBehaviour
    {
        [SerializeField] private List<Image> images;

        public void SetColor(Color32 color)
        {
            foreach (var image in images)
                image.color = color;
        }
    }
}
