// Stand-in for Unity Addressables' resource locations and locators
// (UnityEngine.ResourceManagement.ResourceLocations, UnityEngine.AddressableAssets.ResourceLocators):
// one location per content file (see UnityEngine.StandIn.ContentDatabase); the one locator
// answers from the content folder.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.StandIn;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public partial interface IResourceLocation
    {
        /// <summary>The key the location was found by.</summary>
        string PrimaryKey { get; }

        /// <summary>The content file.</summary>
        string InternalId { get; }

        Type ResourceType { get; }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public partial interface IResourceLocator
    {
        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }

    /// <summary>The content folder as an Addressables catalog.</summary>
    internal sealed partial class ContentLocator : IResourceLocator
    {
        /// <summary>The files for a key: the asset it names, or every asset under the label it
        /// names, that can be loaded as the type (any type when null).</summary>
        public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
        {
            var name = Addressables.KeyName(key);
            var found = new List<ContentDatabase.Entry>();
            var entry = ContentDatabase.Find(name);
            if (entry != null) found.Add(entry);
            if (!string.IsNullOrEmpty(name)) found.AddRange(ContentDatabase.Under(name).Where(e => e != entry));
            locations = found.Where(e => ContentDatabase.Fits(e, type))
                .Select(e => (IResourceLocation)new ContentLocation(e, type))
                .ToList();
            if (locations.Count > 0) return true;
            locations = null;
            return false;
        }
    }

    internal sealed partial class ContentLocation : IResourceLocation
    {
        internal readonly ContentDatabase.Entry Entry;
        private readonly Type askedType;

        public ContentLocation(ContentDatabase.Entry entry, Type askedType)
        {
            Entry = entry;
            this.askedType = askedType;
        }

        public string PrimaryKey => Entry.Key;

        public string InternalId => Entry.Path;

        public Type ResourceType => Entry.DeclaredType ?? askedType ?? typeof(Object);

        public override string ToString() => Entry.Key;
    }
}
