// Stand-in for Odin's SerializedScriptableObject (Sirenix.OdinInspector): a ScriptableObject
// whose fields Odin serializes even where Unity would not (dictionaries, interfaces, ...). Here
// the content loader (UnityEngine.StandIn.ContentDatabase) and Instantiate read and copy those
// fields by Unity's field rules over Newtonsoft, which handles such types.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract partial class SerializedScriptableObject : ScriptableObject { }
}
