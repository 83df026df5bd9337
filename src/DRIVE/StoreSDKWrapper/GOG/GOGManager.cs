/*
 * Reading Instance lazily creates one GOGManager on a new GameObject and reuses it afterwards,
 * while Initialized always reports false.
 */
using UnityEngine;

namespace DRIVE.StoreSDKWrapper.GOG
{
    public class GOGManager : MonoBehaviour
    {
        protected static GOGManager instance;
        public static GOGManager Instance
        {
            get
            {
                if (instance != null) return instance;
                return instance = new GameObject("GOGManager").AddComponent<GOGManager>();
            }
        }
        
        public static bool Initialized => false;
    }
}
