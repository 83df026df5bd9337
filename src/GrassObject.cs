/*
 * Declares a component with a nested Data struct whose constructor takes a GrassObject and stores
 * nothing.
 */
using UnityEngine;

    public class GrassObject : MonoBehaviour
    {
        public struct Data
        {
            public Data(GrassObject grassObject)
            {
                
            }
        }
    }
