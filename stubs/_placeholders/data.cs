// Placeholders for types another helper owns (see OWNERS.md), declared empty for the data
// stand-ins' own use; deleted at merge when the owner's types arrive.
namespace UnityEngine
{
    public partial class Texture : Object { }

    public partial class Texture2D : Texture { }
}
