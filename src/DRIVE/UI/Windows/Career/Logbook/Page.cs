using System;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Logbook
{
    /// <summary>
    /// One leaf of the logbook: the page shown on its front and the page on its back.
    /// </summary>
    [Serializable]
    public class Page
    {
        public RectTransform front;
        public RectTransform back;
    }
}
