// Stand-in for Odin Serializer's SerializationUtility (Sirenix.Serialization): writes a value to
// bytes and reads it back, by Odin's Unity policy (public fields and [SerializeField] /
// [OdinSerialize] ones, of any type: lists, dictionaries, nested classes), keeping shared
// references and the runtime class of polymorphic values.
// The bytes are UTF-8 JSON with type names (Newtonsoft); DataFormat.Binary puts a four-byte mark
// ("ODSB") in front, so bytes of another format are refused.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.StandIn;

namespace Sirenix.Serialization
{
    public enum DataFormat
    {
        Binary = 0,
        JSON = 1,
        Nodes = 2,
    }

    public static partial class SerializationUtility
    {
        private static readonly byte[] binaryMark = Encoding.ASCII.GetBytes("ODSB");

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new JsonUtility.UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            TypeNameHandling = TypeNameHandling.Auto,
            MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
            SerializationBinder = new ContentDatabase.TypeNameBinder(),
        };

        public static byte[] SerializeValue<T>(T value, DataFormat format)
        {
            var json = JsonConvert.SerializeObject(value, typeof(T), settings);
            var bytes = Encoding.UTF8.GetBytes(json);
            return format == DataFormat.Binary ? binaryMark.Concat(bytes).ToArray() : bytes;
        }

        /// <summary>Throws when the bytes are not a value written in this format.</summary>
        public static T DeserializeValue<T>(byte[] bytes, DataFormat format)
        {
            if (bytes == null) throw new ArgumentNullException(nameof(bytes));
            var start = 0;
            if (format == DataFormat.Binary)
            {
                if (bytes.Length < binaryMark.Length || !bytes.Take(binaryMark.Length).SequenceEqual(binaryMark))
                {
                    throw new InvalidDataException("The bytes are not Odin binary data.");
                }
                start = binaryMark.Length;
            }
            var json = Encoding.UTF8.GetString(bytes, start, bytes.Length - start);
            return (T)JsonConvert.DeserializeObject(json, typeof(T), settings);
        }
    }
}
