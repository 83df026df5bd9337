// Part of the Unity stand-in: what an unedited inspector gives the serialized fields of an
// object that a scene holds, since the repo holds no scenes. Strings are "", arrays and lists
// empty, [Serializable] classes new instances, and a reference to a component or GameObject a
// blank placeholder: a child object named after the field, carrying that component (filled the
// same way, a few levels deep). An asset field (a ScriptableObject, Sprite, Material, ...) gets
// a blank asset of its type. Where content holds what a scene saved for a component (see
// ContentDatabase: content/scenes/<scene>/<component class>.json), those fields come first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Inspector
    {
        private const int MaxDepth = 4;

        /// <summary>Fills the serialized fields of every component on the object and its children:
        /// what content holds for it in its scene, then an unedited inspector's values for the
        /// rest. Use it on an inactive hierarchy, so that Awake runs after the fields are in place,
        /// as it does when Unity loads a scene.</summary>
        public static void FillHierarchy(GameObject root)
        {
            foreach (var go in root.EnumerateChildren(true).ToList())
            {
                foreach (var c in go.GetComponents<Component>())
                {
                    ContentDatabase.FillSceneComponent(c);
                    Fill(c);
                }
            }
        }

        public static void Fill(Object target) => Fill(target, 0);

        private static void Fill(object target, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in SerializedCopy.SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly && !IsScriptField(f)) continue;
                var value = f.GetValue(target);
                if (!IsEmpty(value)) continue;
                var filled = Default(f.FieldType, f.Name, target as Component, depth);
                if (filled != null) f.SetValue(target, filled);
            }
        }

        /// <summary>What Unity's serializer gives a loaded asset's values that its data leaves out:
        /// "" for a string, an empty array or list, a new instance of a [Serializable] class, all
        /// the way down; references to other objects stay as they are.</summary>
        public static void FillValues(object target) => FillValues(target, 0);

        private static void FillValues(object target, int depth)
        {
            if (target == null || depth > 10) return;
            foreach (var f in SerializedCopy.SerializedFields(target.GetType()))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (f.DeclaringType.Assembly == typeof(Object).Assembly && !IsScriptField(f)) continue;
                var value = f.GetValue(target);
                if (value == null)
                {
                    value = Default(f.FieldType, f.Name, null, MaxDepth + 1);
                    if (value == null) continue;
                    f.SetValue(target, value);
                }
                if (value is IList list && !(value is string))
                {
                    foreach (var item in list)
                    {
                        if (item != null && !(item is Object) && IsSerializableClass(item.GetType())) FillValues(item, depth + 1);
                    }
                }
                else if (IsSerializableClass(value.GetType()))
                {
                    FillValues(value, depth + 1);
                }
            }
        }

        private static bool IsSerializableClass(Type type)
            => !type.IsValueType && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);

        /// <summary>Fields of the stand-ins' own engine parts keep their constructors' values;
        /// only the public and [SerializeField] fields of script classes are the inspector's.</summary>
        private static bool IsScriptField(FieldInfo f) => f.IsPublic || f.IsDefined(typeof(SerializeField), false);

        private static bool IsEmpty(object value) => value == null || (value is Object o && !o);

        private static object Default(Type type, string fieldName, Component owner, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(GameObject) == type)
            {
                return owner == null ? null : Placeholder(owner, fieldName, null, depth);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var concrete = Concrete(type);
                if (concrete == null || owner == null) return null;
                return Placeholder(owner, fieldName, concrete, depth);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var asset = ScriptableObject.CreateInstance(type);
                asset.name = fieldName;
                Fill(asset, depth + 1);
                return asset;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var asset = (Object)SerializedCopy.CreateInstance(type);
                asset.name = fieldName;
                return asset;
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType && !type.IsAbstract)
            {
                return SerializedCopy.CreateInstance(type);
            }
            if (!type.IsValueType && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var instance = SerializedCopy.CreateInstance(type);
                Fill(instance, depth + 1);
                return instance;
            }
            return null;
        }

        /// <summary>The type itself, or for an abstract one (such as TMP_Text) its first concrete
        /// subclass in the same library, nearest first.</summary>
        internal static Type Concrete(Type type)
        {
            if (!type.IsAbstract) return type;
            return type.Assembly.GetTypes()
                .Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && type.IsAssignableFrom(t))
                .OrderBy(t => Distance(t, type)).ThenBy(t => t.Name)
                .FirstOrDefault();
        }

        private static int Distance(Type t, Type ancestor)
        {
            var d = 0;
            for (; t != null && t != ancestor; t = t.BaseType) d++;
            return d;
        }

        /// <summary>A child of the owner named after the field; it carries the component when one
        /// is asked for.</summary>
        internal static GameObject PlaceholderObject(Component owner, string fieldName)
        {
            var existing = owner.transform.Find(fieldName);
            if (existing != null) return existing.gameObject;
            var types = owner.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
            var go = new GameObject(fieldName, types);
            go.transform.SetParent(owner.transform, false);
            return go;
        }

        private static object Placeholder(Component owner, string fieldName, Type componentType, int depth)
        {
            var go = PlaceholderObject(owner, fieldName);
            if (componentType == null) return go;
            var component = go.GetComponent(componentType) ?? go.AddComponent(componentType);
            if (component != null && !(component is Transform))
            {
                ContentDatabase.FillSceneComponent(component);
                Fill(component, depth + 1);
            }
            return component;
        }
    }
}
