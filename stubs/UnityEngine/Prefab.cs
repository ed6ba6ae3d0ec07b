// Stand-in for Unity's prefab and scene files: parses the plain-text prefab format and builds the object tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// One line per GameObject, two spaces of indent per child level, # starts a comment line:
    /// <c>Name Component ... [tag=X] [inactive] [Component.member=value ...]</c>. A value is a number, bool, enum name,
    /// string ("quoted" when it holds spaces), <c>x,y[,z[,w]]</c> for Vector2/3, Quaternion and structs of floats, the name of an
    /// object in the tree for an object reference, or <c>none</c> (the field stays unset and gets no placeholder).
    /// </summary>
    internal static class Prefab
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        private static int _assemblyCount;

        internal static GameObject Build(string text, bool template, string source)
        {
            var given = new Dictionary<Component, HashSet<string>>(ReferenceEqualityComparer.Instance);
            var references = new List<(Component owner, MemberInfo member, string target, string where)>();
            var path = new List<GameObject>();
            string[] lines = text.Replace("\r", "").Split('\n');
            for (int n = 0; n < lines.Length; n++)
            {
                string body = lines[n].TrimStart(' ');
                if (body.Trim().Length == 0 || body[0] == '#')
                {
                    continue;
                }
                string where = source + ":" + (n + 1);
                int indent = lines[n].Length - body.Length;
                if (indent % 2 != 0 || char.IsWhiteSpace(body[0]) || indent / 2 > path.Count || (indent == 0 && path.Count > 0))
                {
                    throw new FormatException(where + ": bad indent (two spaces a level, one root)");
                }
                List<string> tokens = Tokenize(body);
                path.RemoveRange(indent / 2, path.Count - indent / 2);
                GameObject go = NewObject(tokens[0], path.Count > 0 ? path[path.Count - 1] : null, template);
                path.Add(go);
                var listed = new List<Component>();
                var settings = new List<string>();
                foreach (string token in tokens.Skip(1))
                {
                    if (token == "inactive")
                    {
                        go.SetActive(false);
                    }
                    else if (token.StartsWith("tag=", StringComparison.Ordinal))
                    {
                        go.tag = token.Substring(4);
                    }
                    else if (token.Contains('='))
                    {
                        settings.Add(token);
                    }
                    else
                    {
                        // A component already added by [RequireComponent] serves as the listed one.
                        Type type = FindType(token, where);
                        Component c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType() == type && !listed.Contains(x));
                        listed.Add(c ?? go.AddComponent(type));
                    }
                }
                foreach (string setting in settings)
                {
                    int eq = setting.IndexOf('='), dot = setting.LastIndexOf('.', eq);
                    if (dot < 0)
                    {
                        throw new FormatException(where + ": expected Component.member=value in " + setting);
                    }
                    Component owner = go.GetComponent(FindType(setting.Substring(0, dot), where));
                    string memberName = setting.Substring(dot + 1, eq - dot - 1), value = setting.Substring(eq + 1);
                    MemberInfo member = owner == null ? null : FindMember(owner.GetType(), memberName);
                    if (member == null)
                    {
                        throw new FormatException(where + ": no component or member for " + setting);
                    }
                    if (!given.TryGetValue(owner, out HashSet<string> names))
                    {
                        given[owner] = names = new HashSet<string>();
                    }
                    names.Add(memberName);
                    Type type = MemberType(member);
                    if (value == "none")
                    {
                        continue;
                    }
                    if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                    {
                        references.Add((owner, member, value, where));
                    }
                    else
                    {
                        SetMember(member, owner, Parse(value, type, where));
                    }
                }
            }
            if (path.Count == 0)
            {
                throw new FormatException(source + ": no object");
            }
            GameObject root = path[0];
            foreach (var (owner, member, target, where) in references)
            {
                GameObject named = root.Tree().FirstOrDefault(g => g.name == target);
                object part = named == null ? null : PrefabBinder.Part(named, MemberType(member), false);
                SetMember(member, owner, part ?? throw new FormatException(where + ": no object " + target + " with a " + MemberType(member).Name));
            }
            PrefabBinder.Bind(root, template, given);
            return root;
        }

        /// <summary>A template child is a template; a live child is made under a DeferWake scope, so it wakes later.</summary>
        internal static GameObject NewObject(string name, GameObject parent, bool template)
        {
            GameObject go = template ? GameObject.NewTemplate(name) : new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            return go;
        }

        private static List<string> Tokenize(string line)
        {
            var tokens = new List<string>();
            var token = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line)
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any)
                    {
                        tokens.Add(token.ToString());
                    }
                    token.Clear();
                    any = false;
                }
                else
                {
                    token.Append(ch);
                    any = true;
                }
            }
            if (any)
            {
                tokens.Add(token.ToString());
            }
            return tokens;
        }

        /// <summary>A component type by simple name: the game's types first (global namespace first), then the stand-ins.</summary>
        private static Type FindType(string name, string where)
        {
            Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
            if (_assemblyCount == 0)
            {
                foreach (Assembly assembly in loaded.Where(UsesStubs).Append(Assembly.GetEntryAssembly()).Where(a => a != null).ToList())
                {
                    foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                    {
                        try
                        {
                            Assembly.Load(reference);
                        }
                        catch (Exception)
                        {
                            // Not loadable here: it holds no component types then.
                        }
                    }
                }
                loaded = AppDomain.CurrentDomain.GetAssemblies();
            }
            if (loaded.Length != _assemblyCount)
            {
                Types.Clear();
                _assemblyCount = loaded.Length;
            }
            if (!Types.TryGetValue(name, out Type type))
            {
                type = loaded.Where(UsesStubs).SelectMany(TypesOf)
                    .Where(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
                    .OrderBy(t => t.Assembly == Serialized.Engine).ThenBy(t => t.Namespace != null).FirstOrDefault();
                Types[name] = type ?? throw new FormatException(where + ": no component type " + name);
            }
            return type;
        }

        private static bool UsesStubs(Assembly assembly)
        {
            return assembly == Serialized.Engine || assembly.GetReferencedAssemblies().Any(r => r.Name == Serialized.Engine.GetName().Name);
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                MemberInfo member = (MemberInfo)type.GetField(name, Members) ?? type.GetProperty(name, Members);
                if (member != null)
                {
                    return member;
                }
            }
            return null;
        }

        private static Type MemberType(MemberInfo member)
        {
            return member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        private static void SetMember(MemberInfo member, object owner, object value)
        {
            if (member is FieldInfo field)
            {
                field.SetValue(owner, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(owner, value);
            }
        }

        private static object Parse(string value, Type type, string where)
        {
            try
            {
                if (type == typeof(string))
                {
                    return value;
                }
                if (type.IsEnum)
                {
                    return Enum.Parse(type, value);
                }
                if (type.IsPrimitive)
                {
                    return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                float[] parts = value.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                ConstructorInfo make = type.GetConstructor(parts.Select(p => typeof(float)).ToArray());
                if (make != null)
                {
                    return make.Invoke(parts.Cast<object>().ToArray());
                }
                // A struct of float fields (such as the game's own ranges) takes them in declaration order.
                FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
                if (type.IsValueType && fields.Length == parts.Length && fields.All(f => f.FieldType == typeof(float)))
                {
                    object made = Activator.CreateInstance(type);
                    for (int i = 0; i < parts.Length; i++)
                    {
                        fields[i].SetValue(made, parts[i]);
                    }
                    return made;
                }
            }
            catch (Exception)
            {
                // Reported below with the line.
            }
            throw new FormatException(where + ": cannot read " + value + " as " + type.Name);
        }
    }
}
