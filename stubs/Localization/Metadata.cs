// Stand-in for Unity Localization's metadata (UnityEngine.Localization.Metadata): the metadata
// a locale carries; Comment is the one the game reads (a locale's display name). Plain.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Localization.Metadata
{
    public partial interface IMetadata { }

    [Serializable]
    public partial class MetadataCollection
    {
        [SerializeReference]
        private List<IMetadata> m_Items = new List<IMetadata>();

        /// <summary>Every item of this type, in order; empty when there is none.</summary>
        public IList<TObject> GetMetadatas<TObject>() where TObject : IMetadata => m_Items.OfType<TObject>().ToList();

        public void AddMetadata(IMetadata md)
        {
            if (md != null) m_Items.Add(md);
        }
    }

    [Serializable]
    public partial class Comment : IMetadata
    {
        [SerializeField]
        private string m_CommentText = "Comment";

        public string CommentText
        {
            get => m_CommentText;
            set => m_CommentText = value;
        }
    }
}
