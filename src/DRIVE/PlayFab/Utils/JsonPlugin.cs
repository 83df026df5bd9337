using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DRIVE.PlayFab.Utils
{
    /// <summary>
    /// The game's JSON for saves, PlayerPrefs and server data, over Newtonsoft. Called plainly
    /// (JsonPlugin.ToJson(x)) and as extensions (x.ToJson()).
    /// The compressed form is the saves' file format: the JSON's UTF-8 bytes gzipped and written
    /// as base64, so that it stays text for PlayerPrefs, save files and the server's user data.
    /// </summary>
    public static class JsonPlugin
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DataContractResolver(),
            Converters = { new UnityObjectConverter() },
        };

        public static string ToJson(this object data)
        {
            return JsonConvert.SerializeObject(data, Settings);
        }

        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static string ToJsonCompress(this object data)
        {
            var bytes = Encoding.UTF8.GetBytes(data.ToJson());
            using var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
            {
                gzip.Write(bytes, 0, bytes.Length);
            }

            return Convert.ToBase64String(output.ToArray());
        }

        /// <summary>
        /// Throws on text that is not base64 of gzipped JSON, so callers can fall back to defaults.
        /// </summary>
        public static T FromJsonDecompress<T>(this string compressed)
        {
            using var input = new MemoryStream(Convert.FromBase64String(compressed));
            using var gzip = new GZipStream(input, CompressionMode.Decompress);
            using var reader = new StreamReader(gzip, Encoding.UTF8);
            return reader.ReadToEnd().FromJson<T>();
        }

        /// <summary>
        /// Unity assets (definitions, prefabs, sprites) are not data: they are written as null and
        /// read back as null, and callers resolve them again by id, as PresetConfig.LoadFromRemote
        /// does with carSetupID and the part ids.
        /// </summary>
        private sealed class UnityObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(UnityEngine.Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteNull();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return null;
            }
        }

        /// <summary>
        /// A data class with neither a parameterless constructor nor a single one Newtonsoft could
        /// call (PresetConfig has two) is made without running any constructor and then filled
        /// from its fields, as Unity's serializer does.
        /// </summary>
        private sealed class DataContractResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && contract.OverrideCreator == null &&
                    contract.CreatorParameters.Count == 0 && !objectType.IsAbstract &&
                    !objectType.IsInterface &&
                    objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                        null, Type.EmptyTypes, null) == null)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                }

                return contract;
            }
        }
    }
}
