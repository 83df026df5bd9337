/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using DRIVE.Rally.Car;
using UnityEngine;

namespace DRIVE.GeNaCustomDecorators
{
    public class Roadblock : MonoBehaviour
    {
        
    }
}
