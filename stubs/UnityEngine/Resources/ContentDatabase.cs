// Part of the Unity stand-in: the asset database behind Resources, Addressables and Localization,
// read from the repository's content/ folder.
//
// WHERE: the folder named by the environment variable DRIVE_CONTENT_PATH
// (ContentDatabase.ContentPathVariable) when it is set; else the first folder named "content"
// found walking up from AppContext.BaseDirectory. The index is built on first use and built
// again when that variable changes or the frame loop is reset (EngineLoop.Reset).
//
// ONE JSON FILE PER ASSET. Its place names it:
//   - key: its path under content/ without ".json", '/'-separated: content/carSetup/Rally01.json
//     has the key "carSetup/Rally01". Resources.Load<T>("a/b") reads content/a/b.json.
//   - label: the folder that holds it. Addressables.LoadAssetsAsync<T>("carSetup", …) and
//     LoadResourceLocationsAsync("carSetup") give every file under content/carSetup/;
//     Resources.LoadAll<T>("a") every file under content/a/.
//   - name: the file name without ".json" (Object.name of the loaded asset).
// Keys starting with '$' are for the loader; every other key is a serialized field:
//   "$type": "Namespace.TypeName"   the asset's class, when it is not the type asked for (a
//                                   subclass); full or short type name. Optional.
//   "$keys": ["…", "…"]             further keys the asset is found by: the address the game
//                                   loads it by ("Assets/…/X.prefab") or the GUID an
//                                   AssetReference names. Optional.
// FIELDS follow Unity's serialization rules (public fields and [SerializeField] private ones;
// no properties), the same rules as JsonUtility; SerializedScriptableObject fields may also hold
// dictionaries and other types (Newtonsoft reads them; enum values and dictionary keys by
// name). A field holding an object of an abstract or base type may name its class with "$type".
// A field that points at another asset (any UnityEngine.Object type, or an AssetReference) is
// written as a reference:
//   "bonnet": { "$asset": "carParts/Bonnet01" }      or  null
// The referenced asset is found by key through this same database; each asset is loaded once
// and shared by every reference and every load.
//
// SCENE DATA: the repo holds no scenes, so what a scene saved for a component of a scene object
// (a manager's list of regions, say) is content too: content/scenes/<scene name>/<component
// class name>.json holds the serialized fields of every component of that class in that scene,
// written as above. Inspector.FillHierarchy applies it before the inspector's blank values.
// There a reference to another object of the scene is written as a child of the object being
// filled: {"$child": "name", …} finds or makes the child object of that name carrying the
// field's component (or the GameObject itself); the other keys fill that component's fields the
// same way, and the inspector's blank values fill the rest of a component made there. "$type"
// names the component's class where the field's type is abstract or a base class (a field of
// type Object gets the GameObject without it). {"$ref": "path/from/the/object", …} is the same
// for an object elsewhere under the object that the file fills ("canvasObject/game"; the
// objects on the path made when missing). "$components": [{"$type": "Class", …}, …], at the top,
// in a "$child" or a "$ref", are the other components that the object carries beside the one
// filled, filled alike. A UnityEvent's listeners wired in the inspector are written in Unity's
// shape: {"m_PersistentCalls": {"m_Calls": [{"m_Target": {"$ref": "…", "$type": "Class"},
// "m_MethodName": "Method", "m_Arguments": {"m_BoolArgument": true}}]}} (or m_IntArgument, for a
// method that takes an int).
//
// WHAT A LOAD GIVES: a new instance of the asked type (or of "$type"), its fields filled in
// (strings, lists and [Serializable] classes that the file leaves out are "", empty and new, as
// Unity's serializer gives them),
// then, for a ScriptableObject, its Awake and OnEnable (as Unity runs them on a loaded asset).
// A file asked for as GameObject (or as plain Object with no "$type") is a prefab: a blank
// template GameObject named after the file, outside every scene (art is not written). Asked for
// as a component (a field holding a prefab's component, as an engine sound), it is that template
// carrying the component, its fields filled from the file; its messages run in its copies only.
// A KEY THAT CONTENT DOES NOT HOLD gives:
//   - a GameObject (or plain Object): a blank template GameObject named after the key's last
//     part, as for a prefab whose art is not written;
//   - another art type (Material, Sprite, Texture, AudioClip, …): a blank asset of that type;
//   - a ScriptableObject or a component: nothing (null; Addressables fails the handle with
//     InvalidKeyException), as Unity gives for a missing data asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.AddressableAssets;

namespace UnityEngine.StandIn
{
    public static partial class ContentDatabase
    {
        /// <summary>Environment variable that points the database at another content folder.</summary>
        public const string ContentPathVariable = "DRIVE_CONTENT_PATH";

        private const string FolderName = "content";
        private const string SceneFolder = "scenes";

        private static readonly LoopSession session = new LoopSession();
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        private static SceneRegistry.SceneData assetScene;
        private static string foundRoot;
        private static string indexedRoot;
        private static List<Entry> entries = new List<Entry>();
        private static JsonSerializer serializer;

        /// <summary>One JSON file of the content folder.</summary>
        internal sealed partial class Entry
        {
            public string Path;
            public string Key;
            public string Name;
            public string[] Keys;
            public string TypeName;
            public JObject Json;

            /// <summary>The "$type" class, or null when the file names none.</summary>
            public Type DeclaredType => TypeName == null ? null : FindType(TypeName);
        }

        /// <summary>The content folder in use, or null when there is none.</summary>
        public static string Root
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(ContentPathVariable);
                if (!string.IsNullOrEmpty(path)) return System.IO.Path.GetFullPath(path);
                return foundRoot ??= FindRoot();
            }
        }

        private static string FindRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var candidate = System.IO.Path.Combine(dir.FullName, FolderName);
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        /// <summary>Every file, sorted by key; rebuilt when the folder changes or the loop resets.</summary>
        internal static List<Entry> Entries
        {
            get
            {
                var root = Root;
                if (session.Changed() || root != indexedRoot)
                {
                    loaded.Clear();
                    assetScene = null;
                    indexedRoot = root;
                    entries = BuildIndex(root);
                }
                return entries;
            }
        }

        private static List<Entry> BuildIndex(string root)
        {
            var list = new List<Entry>();
            if (root == null || !Directory.Exists(root)) return list;
            foreach (var file in Directory.EnumerateFiles(root, "*.json", SearchOption.AllDirectories))
            {
                var relative = System.IO.Path.GetRelativePath(root, file).Replace('\\', '/');
                JObject json;
                try
                {
                    json = JObject.Parse(File.ReadAllText(file));
                }
                catch (JsonException e)
                {
                    Debug.LogError($"Content file {relative} is not a JSON object: {e.Message}");
                    continue;
                }
                list.Add(new Entry
                {
                    Path = file,
                    Key = relative.Substring(0, relative.Length - ".json".Length),
                    Name = System.IO.Path.GetFileNameWithoutExtension(file),
                    Keys = json["$keys"] is JArray keys ? keys.Select(k => (string)k).ToArray() : new string[0],
                    TypeName = (string)json["$type"],
                    Json = json,
                });
            }
            list.Sort((a, b) => string.CompareOrdinal(a.Key, b.Key));
            return list;
        }

        /// <summary>The file with this key (its path key or one of its "$keys").</summary>
        internal static Entry Find(string key)
        {
            if (key == null) return null;
            var all = Entries;
            return all.FirstOrDefault(e => e.Key == key) ?? all.FirstOrDefault(e => e.Keys.Contains(key));
        }

        /// <summary>Every file under the folder (a label or a Resources folder).</summary>
        internal static List<Entry> Under(string folder)
        {
            var prefix = (folder ?? "").Trim('/');
            prefix = prefix.Length == 0 ? "" : prefix + "/";
            return Entries.Where(e => e.Key.StartsWith(prefix, StringComparison.Ordinal)).ToList();
        }

        /// <summary>Whether the file can be loaded as this type (any type when it names none).</summary>
        internal static bool Fits(Entry entry, Type type)
        {
            if (type == null || type == typeof(object)) return true;
            var declared = entry.DeclaredType;
            return declared == null || type.IsAssignableFrom(declared);
        }

        /// <summary>
        /// The asset of this file as this type: loaded once and shared. Null when the file names a
        /// class that is not this type, or when a component is asked for.
        /// </summary>
        internal static Object Load(Entry entry, Type type)
        {
            var _ = Entries;
            if (loaded.TryGetValue(entry.Path, out var existing) && existing)
            {
                return type.IsInstanceOfType(existing) ? existing : null;
            }
            if (!Fits(entry, type)) return null;

            var declared = entry.DeclaredType;
            if (entry.TypeName != null && declared == null)
            {
                throw new InvalidOperationException($"Content file {entry.Key}: no class named '{entry.TypeName}'.");
            }
            var assetType = declared ?? type;
            if (assetType == typeof(Object) || assetType == typeof(GameObject))
            {
                var prefab = Template(entry.Name);
                loaded[entry.Path] = prefab;
                return prefab;
            }
            if (assetType.IsAbstract || !typeof(Object).IsAssignableFrom(assetType))
            {
                Debug.LogWarning($"Content file {entry.Key} cannot be loaded as {assetType.Name}.");
                return null;
            }

            var asset = typeof(Component).IsAssignableFrom(assetType)
                ? PrefabComponent(entry.Name, assetType)
                : (Object)SerializedCopy.CreateInstance(assetType);
            asset.name = entry.Name;
            loaded[entry.Path] = asset;
            try
            {
                Fill(asset, entry.Json);
                Inspector.FillValues(asset);
            }
            catch (Exception e)
            {
                loaded.Remove(entry.Path);
                throw new InvalidOperationException($"Content file {entry.Key}: {e.Message}", e);
            }
            if (asset is ScriptableObject scriptable) Lifecycle.AssetCreated(scriptable);
            return asset;
        }

        /// <summary>A prefab's component: the prefab's blank template carrying it, under an inactive
        /// root so that the component's messages run in the prefab's copies only.</summary>
        private static Component PrefabComponent(string name, Type type)
        {
            var root = Template(name + " (prefab root)");
            root.SetActive(false);
            var prefab = Template(name);
            prefab.transform.SetParent(root.transform, false);
            return prefab.AddComponent(type);
        }

        /// <summary>The asset for a key: content's, else what Unity gives for a missing one (see the
        /// header).</summary>
        internal static Object LoadOrPlaceholder(string key, Type type)
        {
            var entry = Find(key);
            return entry != null ? Load(entry, type) : Placeholder(key, type);
        }

        /// <summary>A blank prefab or art asset for a key content does not hold; null for data.</summary>
        internal static Object Placeholder(string key, Type type)
        {
            var _ = Entries;
            if (!IsArt(type)) return null;
            var cacheKey = "missing:" + type.FullName + ":" + key;
            if (loaded.TryGetValue(cacheKey, out var existing) && existing) return existing;
            var name = LastPart(key);
            Object asset;
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                asset = Template(name);
            }
            else
            {
                asset = (Object)SerializedCopy.CreateInstance(type);
                asset.name = name;
            }
            loaded[cacheKey] = asset;
            return asset;
        }

        /// <summary>Prefabs and art: what a blank placeholder stands for when content lacks it.</summary>
        internal static bool IsArt(Type type)
            => type == typeof(Object) || type == typeof(GameObject)
               || (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract
                   && !typeof(ScriptableObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type));

        private static string LastPart(string key)
        {
            var name = key ?? "";
            var slash = name.LastIndexOf('/');
            if (slash >= 0) name = name.Substring(slash + 1);
            var dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }

        /// <summary>A blank prefab: active, outside every scene, so nothing finds or runs it; its
        /// instances go to the active scene.</summary>
        private static GameObject Template(string name)
        {
            assetScene ??= new SceneRegistry.SceneData { name = "Assets", isLoaded = false, handle = -1 };
            return new GameObject(name, new Transform(), assetScene);
        }

        /// <summary>Fills a scene object's component with what its scene saved, when content holds
        /// it (scenes/&lt;scene&gt;/&lt;component class&gt;).</summary>
        internal static void FillSceneComponent(Component component)
        {
            var entry = Find($"{SceneFolder}/{component.gameObject.scene.name}/{component.GetType().Name}");
            if (entry == null) return;
            var outer = sceneRoot;
            sceneRoot = component;
            try
            {
                FillSceneObject(component, entry.Json);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"Content file {entry.Key}: {e.Message}", e);
            }
            finally
            {
                sceneRoot = outer;
            }
        }

        /// <summary>The scene component being filled: "$child" references are its children.</summary>
        [ThreadStatic]
        private static Component sceneOwner;

        /// <summary>The component that the scene file being read fills: "$ref" paths start at its
        /// object.</summary>
        [ThreadStatic]
        private static Component sceneRoot;

        private static void FillSceneObject(Component component, JObject json)
        {
            var outer = sceneOwner;
            sceneOwner = component;
            try
            {
                Fill(component, json);
            }
            finally
            {
                sceneOwner = outer;
            }
            foreach (var other in json["$components"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                var type = FindType((string)other["$type"])
                           ?? throw new InvalidOperationException($"no class named '{other["$type"]}'.");
                var added = component.GetComponent(type) ?? component.gameObject.AddComponent(type);
                FillSceneObject(added, other);
                Inspector.Fill(added);
            }
        }

        /// <summary>A "$child" reference: the owner's child of that name, or a "$ref": the object
        /// at that path under the file's object (made when missing), with the asked component (or
        /// the "$type" one), its fields filled from the JSON and, when made here, by the
        /// inspector.</summary>
        private static Object SceneChild(Component owner, JObject json, Type type)
        {
            var go = json["$ref"] == null ? Inspector.PlaceholderObject(owner, (string)json["$child"]) : Descendant(sceneRoot, (string)json["$ref"]);
            var named = json["$type"] == null ? null
                : FindType((string)json["$type"]) ?? throw new InvalidOperationException($"no class named '{json["$type"]}'.");
            if (type == typeof(GameObject) || (named == null && !typeof(Component).IsAssignableFrom(type))) return go;
            var componentType = named ?? Inspector.Concrete(type);
            var component = go.GetComponent(componentType);
            var made = component == null;
            if (made) component = go.AddComponent(componentType);
            if (component is Transform) return component;
            FillSceneObject(component, json);
            if (made) Inspector.Fill(component);
            return component;
        }

        /// <summary>The object at the '/'-separated path under the root's object, made with the
        /// objects on the way when missing.</summary>
        private static GameObject Descendant(Component root, string path)
        {
            var go = root.gameObject;
            foreach (var name in path.Split('/')) go = Inspector.PlaceholderObject(go.transform, name);
            return go;
        }

        /// <summary>Fills the object's serialized fields from the JSON, the loader's "$" keys left out.</summary>
        internal static void Fill(object target, JObject json)
        {
            var fields = new JObject(json.Properties().Where(p => !p.Name.StartsWith("$", StringComparison.Ordinal)));
            using (var reader = fields.CreateReader())
            {
                Serializer.Populate(reader, target);
            }
        }

        /// <summary>Reads a value of this type from JSON under the content rules.</summary>
        internal static object Read(JToken json, Type type) => json.ToObject(type, Serializer);

        private static JsonSerializer Serializer => serializer ??= JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new JsonUtility.UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            TypeNameHandling = TypeNameHandling.Auto,
            MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
            SerializationBinder = new TypeNameBinder(),
            Converters = { new AssetReferenceConverter(), new ObjectReferenceConverter() },
        });

        /// <summary>A class by full name, else by short name, from every loaded assembly.</summary>
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (typeCache)
            {
                if (typeCache.TryGetValue(name, out var cached)) return cached;
                var comma = name.IndexOf(',');
                var typeName = comma >= 0 ? name.Substring(0, comma).Trim() : name;
                var types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(SafeTypes).ToList();
                var found = types.FirstOrDefault(t => t.FullName == typeName)
                            ?? types.FirstOrDefault(t => t.FullName != null && t.FullName.Replace('+', '.') == typeName)
                            ?? types.FirstOrDefault(t => t.Name == typeName);
                if (found != null) typeCache[name] = found;
                return found;
            }
        }

        private static IEnumerable<Type> SafeTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>"$type" names without their assembly, for hand-written content.</summary>
        internal sealed class TypeNameBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var found = FindType(typeName);
                if (found != null) return found;
                return base.BindToType(assemblyName, typeName);
            }
        }

        /// <summary>A field of a UnityEngine.Object type: {"$asset": "key"} or null.</summary>
        private sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override bool CanWrite => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer s)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var token = JToken.Load(reader);
                if (token is JObject o && o["$asset"] != null)
                {
                    var key = (string)o["$asset"];
                    return key == null ? null : LoadOrPlaceholder(key, objectType);
                }
                if (token is JObject c && (c["$child"] != null || c["$ref"] != null) && sceneOwner != null)
                {
                    return SceneChild(sceneOwner, c, objectType);
                }
                throw new JsonSerializationException($"A reference to a {objectType.Name} is written {{\"$asset\": \"key\"}}, in scene data {{\"$child\": \"name\"}} or {{\"$ref\": \"path\"}}, or null (at {reader.Path}).");
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) => throw new NotSupportedException();
        }

        /// <summary>An AssetReference field: {"$asset": "key"} (or Unity's {"m_AssetGUID": "key"}).</summary>
        private sealed class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(AssetReference).IsAssignableFrom(objectType);

            public override bool CanWrite => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer s)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var token = JToken.Load(reader);
                var key = token is JObject o ? (string)(o["$asset"] ?? o["m_AssetGUID"]) : null;
                if (key == null)
                {
                    throw new JsonSerializationException($"An AssetReference is written {{\"$asset\": \"key\"}} or null (at {reader.Path}).");
                }
                var reference = (AssetReference)SerializedCopy.CreateInstance(objectType);
                reference.m_AssetGUID = key;
                return reference;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) => throw new NotSupportedException();
        }
    }
}
