// Stand-in for Unity's UnityEngine.Sprite: a region of a texture; holds its values.
namespace UnityEngine
{
    public sealed partial class Sprite : Object
    {
        /// <summary>For the blank sprites that the player gives to unset fields.</summary>
        private Sprite()
        {
        }

        public Texture2D texture { get; internal set; }

        /// <summary>The region of the texture, in pixels.</summary>
        public Rect rect { get; internal set; }
    }
}
