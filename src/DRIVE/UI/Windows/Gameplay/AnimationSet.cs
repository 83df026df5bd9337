/*
 * Serializable array of sprite frames, editable in the Unity inspector.
 */
using UnityEngine;

namespace DRIVE.UI.Windows.Gameplay
{
    [System.Serializable]
    public class AnimationSet
    {
        public Sprite[] frames;
    }
}
