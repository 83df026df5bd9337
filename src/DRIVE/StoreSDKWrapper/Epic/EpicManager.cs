using UnityEngine;

namespace DRIVE.StoreSDKWrapper.Epic
{
    public class EpicManager : MonoBehaviour
    {
        #region Singleton
        protected static EpicManager instance;
        public static EpicManager Instance
        {
            get
            {
                // When no instance is set, a new GameObject gets its own component, which the getter
                // stores in the static field.
                if(instance != null)
                {
                    return instance;
                }
                GameObject obj = new GameObject("EpicManager");
                instance = obj.AddComponent<EpicManager>();
                return instance;
            }
        }
        #endregion
        #region Public
        /// <summary>
        /// Always false, so anything that waits on this flag never proceeds.
        /// </summary>
        public static bool Initialized => false;
        #endregion
    }
}
