/*
 * Declares two serializable data holders: a float range pair whose max defaults to 1, and an
 * asset, created from the asset menu, that pairs an option name with an event string.
 */
using System;
using UnityEngine;

namespace DRIVE.PhotoMode.Utils
{
    [Serializable]
    public class MinMax
    {
        /// <summary>
        /// Nothing enforces min ≤ max.
        /// </summary>
        public float min;
        public float max = 1;

        public MinMax(float minValue, float maxValue)
        {
            min = minValue;
            max = maxValue;
        }
    }

    [CreateAssetMenu(fileName = "TextSliderOption", menuName = "ScriptableObjects/Text Slider Options", order = 1)]
    public class TextSliderOptions : ScriptableObject
    {
        public string optionName;
        public string optionEvent;
    }
}
