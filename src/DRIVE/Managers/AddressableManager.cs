/*
 * Initializes the Addressables system, then starts loading every GameObject found under the
 * "carPartPrefab" key without waiting for it. Init therefore completes once initialization alone
 * is done. IsAssetAvailable turns a load attempt into a true or false answer.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace DRIVE.Managers
{
    public class AddressableManager : MonoBehaviourSingleton<AddressableManager>
    {
        public async UniTask Init()
        {
            await Addressables.InitializeAsync();
            // Not awaited: this async void call keeps running after Init returns, and its
            // exceptions do not reach Init's caller.
            LoadAssetsInBackground();
        }

        private async void LoadAssetsInBackground()
        {
            var locations = await Addressables.LoadResourceLocationsAsync("carPartPrefab");
            var tasks = locations.Select(location =>
                Addressables.LoadAssetAsync<GameObject>(location).ToUniTask()).ToList();

            await UniTask.WhenAll(tasks);
        }

        public static async UniTask<bool> IsAssetAvailable<T>(AssetReferenceT<T> obj) where T : Object
        {
            try
            {
                // Any exception thrown by the load is caught and reported as false.
                await obj.LoadAssetAsync();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
