/*
 * A scene singleton exposing an asynchronous remote-config fetch that reports its outcome as a
 * boolean; as written, the call completes with true.
 */
using DRIVE.Utils;
using PlayFab.ClientModels;
using UnityEngine;
using Newtonsoft.Json;
using Cysharp.Threading.Tasks;

namespace DRIVE.Managers
{
    public class RemoteConfigManager : MonoBehaviourSingleton<RemoteConfigManager>
    {
        public async UniTask<bool> FetchDataAsync()
        {
            try
            {
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void InitializeData()
        {
        }
    }
}
