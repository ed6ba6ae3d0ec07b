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

        internal static void Bind(GameObject root, bool template, Dictionary<Component, HashSet<string>> given)
        {
            var scripts = root.Tree().SelectMany(g => g.components).Where(c => IsGame(c.GetType())).ToList();
            for (int i = 0; i < scripts.Count; i++)
            {
                List<GameObject> below = scripts[i].gameObject.Tree().Skip(1).ToList();
                foreach (FieldInfo field in Unset(scripts[i], given))
                {
                    Type element = Element(field.FieldType);
                    List<GameObject> named = below.FindAll(g => g.name == field.Name);
                    if (element != null)
                    {
                        field.SetValue(scripts[i], Collection(field.FieldType, element, named.FirstOrDefault()));
                    }
                    else if (named.Count > 0)
                    {
                        object part = Part(named.Find(g => Part(g, field.FieldType, false) != null) ?? named[0], field.FieldType, true);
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

        /// <summary>The object itself for GameObject, else its component of that type (added if asked and possible).</summary>
        internal static object Part(GameObject go, Type type, bool add)
        {
            if (type == typeof(GameObject))
            {
                return go;
            }
            return go.GetComponent(type) ?? (add && CanAdd(type) ? go.AddComponent(type) : null);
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
            return Serialized.Fields(script.GetType()).Where(f => IsGame(f.DeclaringType) && (IsObject(f.FieldType) || Element(f.FieldType) != null)
                && (named == null || !named.Contains(f.Name)) && f.GetValue(script) == null);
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
                Array.Copy(parts.ToArray(), array, parts.Count);
                return array;
            }
            var list = (IList)Activator.CreateInstance(type);
            parts.ForEach(p => list.Add(p));
            return list;
        }

        /// <summary>The element type of an array or List of Components or GameObjects, else null.</summary>
        private static Type Element(Type type) => Serialized.Element(type) is Type e && IsObject(e) ? e : null;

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
            return type.Assembly != Serialized.Engine;
        }
    }
}
