// Stand-in for Unity Localization's tables (UnityEngine.Localization.Tables): a locale's string
// table (key -> text), read from content (see LocalizationSettings), and the references to a
// table and to an entry by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.Localization.Tables
{
    /// <summary>A table, by its collection name.</summary>
    [Serializable]
    public partial struct TableReference
    {
        [SerializeField]
        private string m_TableCollectionName;

        public string TableCollectionName => m_TableCollectionName ?? "";

        public static implicit operator TableReference(string tableCollectionName)
            => new TableReference { m_TableCollectionName = tableCollectionName };

        public override string ToString() => $"TableReference({TableCollectionName})";
    }

    /// <summary>An entry of a table, by its key.</summary>
    [Serializable]
    public partial struct TableEntryReference
    {
        [SerializeField]
        private string m_Key;

        public string Key => m_Key ?? "";

        public static implicit operator TableEntryReference(string key) => new TableEntryReference { m_Key = key };

        public override string ToString() => $"TableEntryReference({Key})";
    }

    public abstract partial class LocalizationTable : ScriptableObject
    {
        [SerializeField]
        private string m_TableCollectionName = "";

        public string TableCollectionName
        {
            get => m_TableCollectionName;
            set => m_TableCollectionName = value;
        }
    }

    public abstract partial class DetailedLocalizationTable<TEntry> : LocalizationTable where TEntry : TableEntry
    {
        internal readonly Dictionary<string, TEntry> entries = new Dictionary<string, TEntry>();

        /// <summary>The entry with this key, or null when the table has none.</summary>
        public TEntry GetEntry(string key) => key != null && entries.TryGetValue(key, out var entry) ? entry : null;
    }

    public partial class StringTable : DetailedLocalizationTable<StringTableEntry>
    {
        internal StringTableEntry AddEntry(string key, string value)
        {
            var entry = new StringTableEntry(key, value);
            entries[key] = entry;
            return entry;
        }
    }

    public partial class TableEntry
    {
        internal TableEntry(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    public partial class StringTableEntry : TableEntry
    {
        internal StringTableEntry(string key, string value) : base(key)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
