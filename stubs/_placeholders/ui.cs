// Placeholders for engine types that another helper owns (rendering), with only what the UI
// stand-ins need: the lead deletes this file when the owner's types arrive.
namespace UnityEngine
{
    public partial class Sprite : Object { }

    public partial class Texture : Object { }

    public partial class Camera : Behaviour { }
}
