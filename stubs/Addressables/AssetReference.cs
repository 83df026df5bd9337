// Stand-in for Unity Addressables' AssetReference and AssetReferenceT<T>
// (UnityEngine.AddressableAssets): a serialized key (m_AssetGUID) loaded through Addressables, so
// through the content database (its "$keys" hold the GUIDs; see ContentDatabase). In content
// JSON an AssetReference field is written {"$asset": "key"}.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public partial class AssetReference
    {
        [SerializeField]
        internal string m_AssetGUID = "";

        [NonSerialized]
        private ResourceOperation operation;

        public AssetReference() { }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid;
        }

        public virtual object RuntimeKey => m_AssetGUID ?? "";

        /// <summary>The loaded asset, once LoadAssetAsync has completed; null before.</summary>
        public virtual Object Asset => operation != null && !operation.Released ? operation.Result as Object : null;

        /// <summary>Loads once; a second call gives the same operation.</summary>
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (operation == null || operation.Released)
            {
                operation = Addressables.LoadAssetAsync<TObject>(this).operation;
            }
            return new AsyncOperationHandle<TObject>(operation);
        }

        public override string ToString() => $"[{m_AssetGUID}]";
    }

    [Serializable]
    public partial class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }
}
