// Stand-in for Unity Localization's settings and string database
// (UnityEngine.Localization.Settings): the locales and their string tables are content.
//
// FORMAT: one file per locale, content/Locales/<code>.json (the content folder of
// UnityEngine.StandIn.ContentDatabase), every key optional:
//   {
//     "name": "English (en)",          the Locale asset's name (default: the file name)
//     "code": "en",                    Identifier.Code (default: the file name)
//     "comment": "English",            a Comment metadata with this CommentText (default: none)
//     "tables": {                      string tables by table name: key -> text
//       "UITexts": { "sunday.driver": "Sunday Driver" }
//     }
//   }
// AvailableLocales.Locales lists them in file-name order. As the package's default locale
// selectors do, the locale first selected is the one chosen before (its code kept in PlayerPrefs
// under the stand-in's own key "selected-locale" whenever SelectedLocale changes), else the one
// whose language is Application.systemLanguage, else the first. GetLocalizedString(table, key)
// gives the selected locale's entry, or the key itself where content has none; GetTableAsync
// gives the locale's table, or an empty table of that name where content has none.
// InitializationOperation and GetTableAsync complete on a later frame. The locales are read
// again after EngineLoop.Reset or when the content folder changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.StandIn;

namespace UnityEngine.Localization.Settings
{
    public partial interface ILocalesProvider
    {
        List<Locale> Locales { get; }
    }

    public partial class LocalesProvider : ILocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    public partial class LocalizedStringDatabase
    {
        /// <summary>The entry's text in the locale (the selected one when null), or the key itself
        /// where content has none.</summary>
        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null)
        {
            var key = tableEntryReference.Key;
            var table = LocalizationSettings.FindTable(locale ?? LocalizationSettings.SelectedLocale, tableReference.TableCollectionName);
            return table?.GetEntry(key)?.Value ?? key;
        }

        /// <summary>The locale's table (the selected one's when null), on a later frame; an empty
        /// table of that name where content has none.</summary>
        public AsyncOperationHandle<StringTable> GetTableAsync(TableReference tableReference, Locale locale = null)
        {
            var name = tableReference.TableCollectionName;
            return new AsyncOperationHandle<StringTable>(ResourceOperation.Start(() =>
                LocalizationSettings.TableOrEmpty(locale ?? LocalizationSettings.SelectedLocale, name)));
        }
    }

    public partial class LocalizationSettings : ScriptableObject
    {
        private sealed class State
        {
            public LocalizationSettings instance;
            public readonly LocalesProvider provider = new LocalesProvider();
            public readonly LocalizedStringDatabase database = new LocalizedStringDatabase();
            public readonly Dictionary<string, StringTable> emptyTables = new Dictionary<string, StringTable>();
            public ResourceOperation initialization;
            public string contentRoot;
            public bool loaded;
            public Locale selected;
            public Action<Locale> selectedLocaleChanged;
        }

        private static readonly LoopSession session = new LoopSession();
        private static State state;

        private const string LocalesFolder = "Locales";
        private const string SelectedLocaleKey = "selected-locale";

        private static State Current
        {
            get
            {
                if (session.Changed() || state == null) state = new State();
                if (state.loaded && state.contentRoot != ContentDatabase.Root)
                {
                    var handlers = state.selectedLocaleChanged;
                    state = new State { selectedLocaleChanged = handlers };
                }
                return state;
            }
        }

        /// <summary>Done on a later frame, with the locales read.</summary>
        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation
        {
            get
            {
                var current = Current;
                current.initialization ??= ResourceOperation.Start(() =>
                {
                    var loadedState = Loaded();
                    return loadedState.instance ??= CreateInstance<LocalizationSettings>();
                });
                return new AsyncOperationHandle<LocalizationSettings>(current.initialization);
            }
        }

        public static ILocalesProvider AvailableLocales => Loaded().provider;

        public static LocalizedStringDatabase StringDatabase => Current.database;

        /// <summary>Setting another locale keeps its code for the next start and raises
        /// SelectedLocaleChanged.</summary>
        public static Locale SelectedLocale
        {
            get => Loaded().selected;
            set
            {
                var current = Loaded();
                if (current.selected == value) return;
                current.selected = value;
                PlayerPrefs.SetString(SelectedLocaleKey, value?.Identifier.Code);
                current.selectedLocaleChanged?.Invoke(value);
            }
        }

        public static event Action<Locale> SelectedLocaleChanged
        {
            add => Current.selectedLocaleChanged += value;
            remove => Current.selectedLocaleChanged -= value;
        }

        internal static StringTable FindTable(Locale locale, string tableName)
        {
            Loaded();
            return locale != null && locale.tables.TryGetValue(tableName, out var table) ? table : null;
        }

        internal static StringTable TableOrEmpty(Locale locale, string tableName)
        {
            var table = FindTable(locale, tableName);
            if (table != null) return table;
            var key = (locale == null ? "" : locale.Identifier.Code) + "/" + tableName;
            var empties = Current.emptyTables;
            if (!empties.TryGetValue(key, out table))
            {
                empties[key] = table = NewTable(tableName, locale);
            }
            return table;
        }

        /// <summary>The state with the locales read from content.</summary>
        private static State Loaded()
        {
            var current = Current;
            if (current.loaded) return current;
            current.loaded = true;
            current.contentRoot = ContentDatabase.Root;
            foreach (var entry in ContentDatabase.Under(LocalesFolder))
            {
                current.provider.Locales.Add(ReadLocale(entry));
            }
            var locales = current.provider.Locales;
            current.selected = locales.FirstOrDefault(l => l.Identifier.Code == PlayerPrefs.GetString(SelectedLocaleKey, null))
                               ?? SystemLocale(locales) ?? locales.FirstOrDefault();
            return current;
        }

        private static Locale SystemLocale(List<Locale> locales)
        {
            var language = Application.systemLanguage.ToString();
            var culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => c.EnglishName == language);
            if (culture == null) return null;
            var code = culture.TwoLetterISOLanguageName;
            return locales.FirstOrDefault(l => string.Equals(l.Identifier.Code, code, StringComparison.OrdinalIgnoreCase))
                   ?? locales.FirstOrDefault(l => (l.Identifier.Code ?? "").StartsWith(code + "-", StringComparison.OrdinalIgnoreCase));
        }

        private static Locale ReadLocale(ContentDatabase.Entry entry)
        {
            var json = entry.Json;
            var locale = CreateInstance<Locale>();
            locale.name = (string)json["name"] ?? entry.Name;
            locale.Identifier = new LocaleIdentifier((string)json["code"] ?? entry.Name);
            var comment = (string)json["comment"];
            if (comment != null) locale.Metadata.AddMetadata(new Comment { CommentText = comment });
            if (json["tables"] is JObject tables)
            {
                foreach (var tableProperty in tables.Properties())
                {
                    var table = NewTable(tableProperty.Name, locale);
                    if (tableProperty.Value is JObject texts)
                    {
                        foreach (var text in texts.Properties())
                        {
                            table.AddEntry(text.Name, text.Value.Type == JTokenType.Null ? null : text.Value.ToString());
                        }
                    }
                    locale.tables[tableProperty.Name] = table;
                }
            }
            return locale;
        }

        private static StringTable NewTable(string tableName, Locale locale)
        {
            var table = CreateInstance<StringTable>();
            table.TableCollectionName = tableName;
            table.name = locale == null ? tableName : tableName + "_" + locale.Identifier.Code;
            return table;
        }
    }
}
