// Stand-in for NWH NPhysics' NRigidbody (NWH.NPhysics): the component a vehicle's rigidbody gets
// for sub-stepping; plain, it does nothing.
using UnityEngine;

namespace NWH.NPhysics
{
    public partial class NRigidbody : MonoBehaviour
    {
    }
}
