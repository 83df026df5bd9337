// Part of the Unity stand-in: Unity's serialization rules, for Instantiate. A clone gets the
// serialized fields of its original (public fields and [SerializeField] private ones, of the
// script's own classes; every field of the stand-ins' engine parts), copied the way Unity's
// serializer does: lists, arrays and [Serializable] classes by value, references to objects
// inside the cloned hierarchy pointed at their clones, other references kept.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine.StandIn
{
    public static class SerializedCopy
    {
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly Assembly engineAssembly = typeof(Object).Assembly;
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>A new instance with its constructor and field initializers run.</summary>
        public static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return FormatterServices.GetUninitializedObject(type);
            }
        }

        /// <summary>The fields Unity would serialize on this type, base classes included, the
        /// engine's bookkeeping classes left out.</summary>
        public static FieldInfo[] SerializedFields(Type type) => fieldCache.GetOrAdd(type, t =>
        {
            var fields = new List<FieldInfo>();
            for (var c = t; c != null && c != typeof(object) && c != typeof(Object) && c != typeof(Component)
                 && c != typeof(Behaviour) && c != typeof(MonoBehaviour) && c != typeof(ScriptableObject); c = c.BaseType)
            {
                var engineType = c.Assembly == engineAssembly && !c.IsDefined(typeof(SerializableAttribute), false);
                fields.InsertRange(0, c.GetFields(InstanceFields).Where(f => IsSerialized(f, engineType)));
            }
            return fields.ToArray();
        });

        private static bool IsSerialized(FieldInfo f, bool engineType)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (engineType) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false)
                   || f.GetCustomAttributes(false).Any(a => a.GetType().Name == "OdinSerializeAttribute");
        }

        public static void CopyFields(object source, object destination, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(source.GetType()))
            {
                f.SetValue(destination, CopyValue(f.GetValue(source), map, 0));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var clone) ? clone : o;
                case string _:
                    return value;
            }

            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || depth > 10) return value;

            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }

            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary) copy[entry.Key] = CopyValue(entry.Value, map, depth + 1);
                return copy;
            }

            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }

            if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false))
            {
                var copy = type.IsValueType ? value : CreateInstance(type);
                foreach (var f in SerializedFields(type))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                }
                return copy;
            }

            return value;
        }
    }
}
