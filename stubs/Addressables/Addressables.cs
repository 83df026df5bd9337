// Stand-in for Unity's Addressables (UnityEngine.AddressableAssets): the content folder is the
// catalog (see UnityEngine.StandIn.ContentDatabase for its format). Keys are content keys (a
// file's path under content/ without ".json", or one of its "$keys"); labels are folders. Every
// operation does its work and completes on a later frame. A prefab key that content does not
// hold loads and instantiates a blank placeholder; a missing data asset or label fails the
// handle with InvalidKeyException.
using System;
using System.Collections.Generic;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.StandIn;

namespace UnityEngine.AddressableAssets
{
    public partial class InvalidKeyException : Exception
    {
        public object Key { get; }

        public Type Type { get; }

        public InvalidKeyException(object key) : this(key, typeof(object)) { }

        public InvalidKeyException(object key, Type type)
        {
            Key = key;
            Type = type;
        }

        public override string Message => $"{base.Message} No Location found for Key={Key}, Type={Type}";
    }

    public static partial class Addressables
    {
        private static readonly LoopSession session = new LoopSession();
        private static readonly ContentLocator locator = new ContentLocator();
        private static bool initialized;

        /// <summary>The content catalog, once Addressables has initialized (InitializeAsync or the
        /// first load).</summary>
        public static IEnumerable<IResourceLocator> ResourceLocators
        {
            get
            {
                CheckSession();
                return initialized ? new IResourceLocator[] { locator } : new IResourceLocator[0];
            }
        }

        public static AsyncOperationHandle<IResourceLocator> InitializeAsync()
            => new AsyncOperationHandle<IResourceLocator>(Start(() => locator));

        /// <summary>One location per content file for the key or label; an empty list when none.</summary>
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
            => new AsyncOperationHandle<IList<IResourceLocation>>(Start(() =>
                locator.Locate(key, type, out var locations) ? locations : new List<IResourceLocation>()));

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
            => new AsyncOperationHandle<TObject>(Start(() => LoadOne(key, typeof(TObject))));

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(IResourceLocation location)
            => new AsyncOperationHandle<TObject>(Start(() => LoadAt(location, typeof(TObject))));

        /// <summary>Every asset of the key or label, in key order; the callback gets each as it
        /// loads. Fails with InvalidKeyException when content holds none.</summary>
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
            => new AsyncOperationHandle<IList<TObject>>(Start(() =>
            {
                if (!locator.Locate(key, typeof(TObject), out var locations)) throw new InvalidKeyException(key, typeof(TObject));
                var assets = new List<TObject>();
                foreach (var location in locations)
                {
                    var asset = (TObject)LoadAt(location, typeof(TObject));
                    assets.Add(asset);
                    callback?.Invoke(asset);
                }
                return (IList<TObject>)assets;
            }));

        /// <summary>An instance of the prefab (a blank placeholder's when content holds none);
        /// releasing the handle destroys it.</summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            var operation = Start(() =>
            {
                var prefab = (GameObject)LoadOne(key, typeof(GameObject));
                return Object.Instantiate(prefab, parent, instantiateInWorldSpace);
            });
            operation.OnRelease = () =>
            {
                if (operation.Result is GameObject instance) Object.Destroy(instance);
            };
            return new AsyncOperationHandle<GameObject>(operation);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.operation?.Release();

        public static void Release(AsyncOperationHandle handle) => handle.operation?.Release();

        /// <summary>The content key a key object stands for.</summary>
        internal static string KeyName(object key)
        {
            switch (key)
            {
                case null:
                    return null;
                case AssetReference reference:
                    return reference.RuntimeKey as string;
                case IResourceLocation location:
                    return location.PrimaryKey;
                default:
                    return key.ToString();
            }
        }

        /// <summary>Starts an operation on the next frame; Addressables initializes first.</summary>
        private static ResourceOperation Start(Func<object> work)
            => ResourceOperation.Start(() =>
            {
                CheckSession();
                initialized = true;
                return work();
            });

        private static void CheckSession()
        {
            if (session.Changed()) initialized = false;
        }

        private static object LoadOne(object key, Type type)
        {
            if (locator.Locate(key, type, out var locations)) return LoadAt(locations[0], type);
            return ContentDatabase.Placeholder(KeyName(key), type) ?? throw new InvalidKeyException(key, type);
        }

        private static object LoadAt(IResourceLocation location, Type type)
        {
            var asset = location is ContentLocation content ? ContentDatabase.Load(content.Entry, type) : null;
            return asset ?? throw new InvalidKeyException(location?.PrimaryKey, type);
        }
    }
}
