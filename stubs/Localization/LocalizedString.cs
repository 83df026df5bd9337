// Stand-in for Unity Localization's LocalizedReference and LocalizedString
// (UnityEngine.Localization): a reference to a table entry whose text follows the selected
// locale. StringChanged handlers get the text when added and again whenever the locale or the
// reference changes; an empty reference sends nothing.
using System;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public abstract partial class LocalizedReference
    {
        [SerializeField]
        private TableReference m_TableReference;

        [SerializeField]
        private TableEntryReference m_TableEntryReference;

        public TableReference TableReference
        {
            get => m_TableReference;
            set
            {
                m_TableReference = value;
                ForceUpdate();
            }
        }

        public TableEntryReference TableEntryReference
        {
            get => m_TableEntryReference;
            set
            {
                m_TableEntryReference = value;
                ForceUpdate();
            }
        }

        /// <summary>True while the table or the entry is not set.</summary>
        public bool IsEmpty => string.IsNullOrEmpty(m_TableReference.TableCollectionName) || string.IsNullOrEmpty(m_TableEntryReference.Key);

        public void SetReference(TableReference table, TableEntryReference entry)
        {
            m_TableReference = table;
            m_TableEntryReference = entry;
            ForceUpdate();
        }

        protected internal abstract void ForceUpdate();
    }

    [Serializable]
    public partial class LocalizedString : LocalizedReference
    {
        public delegate void ChangeHandler(string value);

        [NonSerialized]
        private ChangeHandler changeHandler;

        public LocalizedString() { }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            SetReference(tableReference, entryReference);
        }

        /// <summary>The first handler starts following the selected locale; each new handler gets
        /// the current text at once.</summary>
        public event ChangeHandler StringChanged
        {
            add
            {
                if (value == null) return;
                if (changeHandler == null) LocalizationSettings.SelectedLocaleChanged += OnSelectedLocaleChanged;
                changeHandler += value;
                if (!IsEmpty) value(GetLocalizedString());
            }
            remove
            {
                changeHandler -= value;
                if (changeHandler == null) LocalizationSettings.SelectedLocaleChanged -= OnSelectedLocaleChanged;
            }
        }

        /// <summary>The entry's text in the selected locale, or its key where content has none.</summary>
        public string GetLocalizedString()
            => IsEmpty ? TableEntryReference.Key : LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, TableEntryReference);

        /// <summary>Sends the current text to the StringChanged handlers; false when there are
        /// none or the reference is empty.</summary>
        public bool RefreshString()
        {
            if (changeHandler == null || IsEmpty) return false;
            changeHandler(GetLocalizedString());
            return true;
        }

        protected internal override void ForceUpdate() => RefreshString();

        private void OnSelectedLocaleChanged(Locale locale) => RefreshString();
    }
}
