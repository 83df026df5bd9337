// Stand-in for Unity's UnityEngine.JsonUtility: JSON over Newtonsoft, following Unity's field
// rules (public fields and [SerializeField] private ones; no properties).
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
            => string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, settings);

        /// <summary>Unity's serialized fields, for Newtonsoft.</summary>
        internal sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType)
                => StandIn.SerializedCopy.SerializedFields(objectType).Cast<MemberInfo>().ToList();

            /// <summary>A class without a parameterless constructor is made without running one, as
            /// Unity's serializer makes it; its fields are then read.</summary>
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && !objectType.IsAbstract && contract.DefaultCreator == null)
                {
                    contract.DefaultCreator = () => StandIn.SerializedCopy.CreateInstance(objectType);
                    contract.CreatorParameters.Clear();
                    contract.OverrideCreator = null;
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }
}
