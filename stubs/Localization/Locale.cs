// Stand-in for Unity Localization's Locale and LocaleIdentifier (UnityEngine.Localization): a
// language the game can show, read from content (see LocalizationSettings for the format), with
// its string tables.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public partial struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        [SerializeField]
        private string m_Code;

        public LocaleIdentifier(string code)
        {
            m_Code = code;
        }

        public string Code => m_Code;

        public bool Equals(LocaleIdentifier other) => string.Equals(m_Code, other.m_Code, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is LocaleIdentifier other && Equals(other);

        public override int GetHashCode() => (m_Code ?? "").ToLowerInvariant().GetHashCode();

        public override string ToString() => m_Code ?? "";
    }

    public partial class Locale : ScriptableObject
    {
        [SerializeField]
        private LocaleIdentifier m_Identifier;

        [SerializeField]
        private MetadataCollection m_Metadata = new MetadataCollection();

        /// <summary>The locale's string tables by table name.</summary>
        internal readonly Dictionary<string, StringTable> tables = new Dictionary<string, StringTable>();

        public LocaleIdentifier Identifier
        {
            get => m_Identifier;
            set => m_Identifier = value;
        }

        public MetadataCollection Metadata
        {
            get => m_Metadata;
            set => m_Metadata = value;
        }
    }
}
