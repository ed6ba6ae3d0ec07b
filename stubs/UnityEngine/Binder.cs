// Stand-in for Unity's serialized object references: binds unset fields of game scripts by name, else to blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each serialized Component/GameObject field of a game script that the prefab text left alone and that is still null
    /// takes the first descendant named after the field (its component of the field's type, added when that object lacks
    /// it); an array or List field takes the children of that descendant (empty when there is none). A field still null
    /// gets a blank child named after it, carrying the component (a game script's own fields filled the same way, 3 deep).
    /// </summary>
    internal static class PrefabBinder
    {
        private const int MaxDepth = 3;
        private static readonly Assembly Stubs = typeof(Component).Assembly;

        internal static void Bind(GameObject root, bool template, Dictionary<Component, HashSet<string>> given)
        {
            var scripts = new[] { root }.Concat(Below(root)).SelectMany(g => g.GetComponents<Component>())
                .Where(c => IsGame(c.GetType())).ToList();
            for (int i = 0; i < scripts.Count; i++)
            {
                foreach (FieldInfo field in Unset(scripts[i], given))
                {
                    Type element = Element(field.FieldType);
                    GameObject named = Below(scripts[i].gameObject).FirstOrDefault(g => g.name == field.Name);
                    if (element != null)
                    {
                        field.SetValue(scripts[i], Collection(field.FieldType, element, named));
                    }
                    else if (named != null)
                    {
                        GameObject holder = Below(scripts[i].gameObject).FirstOrDefault(g => g.name == field.Name && Part(g, field.FieldType, false) != null) ?? named;
                        object part = Part(holder, field.FieldType, true);
                        field.SetValue(scripts[i], part);
                        if (part is Component added && IsGame(added.GetType()) && !scripts.Contains(added))
                        {
                            scripts.Add(added);
                        }
                    }
                }
            }
            foreach (Component script in scripts)
            {
                Fill(script, template, 0, given);
            }
        }

        /// <summary>Every object under the given one, depth first, not the object itself.</summary>
        internal static IEnumerable<GameObject> Below(GameObject go)
        {
            Transform parent = go.transform;
            for (int i = 0; i < parent.childCount; i++)
            {
                GameObject child = parent.GetChild(i).gameObject;
                yield return child;
                foreach (GameObject below in Below(child))
                {
                    yield return below;
                }
            }
        }

        /// <summary>The object itself for GameObject, else its component of that type (added if asked and possible).</summary>
        internal static object Part(GameObject go, Type type, bool add)
        {
            if (type == typeof(GameObject))
            {
                return go;
            }
            Component part = go.GetComponent(type);
            if (part == null && add && CanAdd(type))
            {
                part = go.AddComponent(type);
            }
            return part == null ? null : part;
        }

        private static void Fill(Component script, bool template, int depth, Dictionary<Component, HashSet<string>> given)
        {
            foreach (FieldInfo field in Unset(script, given))
            {
                Type type = field.FieldType;
                if (Element(type) != null)
                {
                    field.SetValue(script, Collection(type, Element(type), null));
                    continue;
                }
                if (!(type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type) || CanAdd(type)))
                {
                    continue;
                }
                object part = Part(Prefab.NewObject(field.Name, script.gameObject, template), type, true);
                field.SetValue(script, part);
                if (part is Component placeholder && IsGame(type) && depth < MaxDepth)
                {
                    Fill(placeholder, template, depth + 1, given);
                }
            }
        }

        /// <summary>Serialized Component/GameObject fields (and arrays/Lists of them) of a game script that are null and not given in the text.</summary>
        private static IEnumerable<FieldInfo> Unset(Component script, Dictionary<Component, HashSet<string>> given)
        {
            given.TryGetValue(script, out HashSet<string> named);
            for (Type type = script.GetType(); type != null && IsGame(type); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute));
                    if (serialized && (IsObject(field.FieldType) || Element(field.FieldType) != null)
                        && (named == null || !named.Contains(field.Name)) && field.GetValue(script) == null)
                    {
                        yield return field;
                    }
                }
            }
        }

        private static object Collection(Type type, Type element, GameObject named)
        {
            var parts = new List<object>();
            for (int i = 0; named != null && i < named.transform.childCount; i++)
            {
                object part = Part(named.transform.GetChild(i).gameObject, element, false);
                if (part != null)
                {
                    parts.Add(part);
                }
            }
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(element, parts.Count);
                for (int i = 0; i < parts.Count; i++)
                {
                    array.SetValue(parts[i], i);
                }
                return array;
            }
            var list = (IList)Activator.CreateInstance(type);
            parts.ForEach(p => list.Add(p));
            return list;
        }

        private static Type Element(Type type)
        {
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            return element != null && IsObject(element) ? element : null;
        }

        private static bool IsObject(Type type)
        {
            return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
        }

        private static bool CanAdd(Type type)
        {
            return !type.IsAbstract && !typeof(Transform).IsAssignableFrom(type)
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
        }

        private static bool IsGame(Type type)
        {
            return type.Assembly != Stubs;
        }
    }
}
