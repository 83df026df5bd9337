using System;
using UnityEngine.Events;

namespace DRIVE.PhotoMode.Utils
{
    /// <summary>
    /// Choices shown by a slider as text: each option has its title and the event it raises when
    /// it is chosen.
    /// </summary>
    public class TextSlider
    {
        [Serializable]
        public class Option
        {
            public string optionTitle;
            public UnityEvent optionEvent;
        }
    }
}
