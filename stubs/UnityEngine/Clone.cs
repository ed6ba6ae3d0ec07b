// Stand-in for Unity's Instantiate and serialization rules: clones an object tree, copying serialized fields and remapping references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        /// <summary>
        /// A GameObject or a component's object is cloned with its whole tree (named "X(Clone)", a root at the original's
        /// world position and rotation), woken after the copy is complete; for a component, the clone's matching component
        /// is returned.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            using (EngineLoop.DeferWake())
            {
                GameObject clone = Serialized.CopyTree(source, map);
                clone.name = source.name + "(Clone)";
                clone.transform.localPosition = source.transform.position;
                clone.transform.localRotation = source.transform.rotation;
                foreach (KeyValuePair<object, object> pair in map)
                {
                    if (pair.Key is Component from)
                    {
                        foreach (FieldInfo field in Serialized.Fields(from.GetType()))
                        {
                            field.SetValue(pair.Value, Serialized.Copy(field.GetValue(from), map, 0));
                        }
                    }
                }
            }
            return (T)map[original];
        }
    }

    /// <summary>
    /// Unity's serialization rules: an instance field, not static/const/readonly/[NonSerialized], public or [SerializeField],
    /// of a primitive, enum, string, engine struct, UnityEngine.Object, [Serializable] class or struct, or an array or
    /// List of those. Instantiate copies these fields; the prefab binder fills them.
    /// </summary>
    internal static class Serialized
    {
        private static readonly Dictionary<Type, FieldInfo[]> Cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The stand-ins' own assembly: the engine types, as opposed to the game's.</summary>
        internal static readonly Assembly Engine = typeof(Object).Assembly;

        /// <summary>The serialized fields of the type and its bases, down to (not including) MonoBehaviour, Behaviour and Component.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (!Cache.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                Cache[type] = fields = list.ToArray();
            }
            return fields;
        }

        internal static bool IsSerializable(Type type) => IsPlain(type) || (Element(type) is Type e && IsPlain(e));

        /// <summary>The element type of an array or List, else null.</summary>
        internal static Type Element(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                return type.GetElementType();
            }
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        private static bool IsPlain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Assembly == Engine)
                || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                    && t.Assembly != typeof(object).Assembly && Element(t) == null);
        }

        /// <summary>New objects for the tree (children in order, flags, transforms, components constructed but not yet filled).</summary>
        internal static GameObject CopyTree(GameObject source, IDictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, activeFlag = source.activeFlag };
            map[source] = copy;
            Transform from = source.transform, to = copy.transform;
            map[from] = to;
            to.localPos = from.localPos;
            to.localRot = from.localRot;
            to.localScl = from.localScl;
            ((RectTransform)to).sizeDelta = ((RectTransform)from).sizeDelta;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component made = copy.Attach(c.GetType());
                    map[c] = made;
                    if (c is Behaviour b)
                    {
                        ((Behaviour)made).enabled = b.enabled;
                    }
                }
            }
            foreach (Transform child in from.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(to, false);
            }
            return copy;
        }

        /// <summary>A copy of a serialized value: engine objects in the map become their clones, collections and [Serializable] classes are copied deep.</summary>
        internal static object Copy(object value, IDictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(Copy(array.GetValue(i), map, depth), i);
                    }
                    return newArray;
                case IList list when Element(value.GetType()) != null:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(Copy(item, map, depth));
                    }
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && type.Assembly == Engine) || depth > 10)
            {
                return value;
            }
            object copy = type.IsValueType ? value
                : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo field in Fields(type))
            {
                field.SetValue(copy, Copy(field.GetValue(value), map, depth + 1));
            }
            return copy;
        }
    }
}
