// Stand-in for Unity's AssetBundle: a bundle is a folder of asset files; "X!assets/Y" (Android's jar path) opens folder X/Y.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private readonly Dictionary<string, List<string>> _files = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        private bool _unloaded;

        internal AssetBundle(string folder)
        {
            name = Path.GetFileName(folder);
            foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
            {
                string key = Path.GetFileNameWithoutExtension(file);
                if (!_files.TryGetValue(key, out List<string> paths))
                {
                    _files[key] = paths = new List<string>();
                }
                paths.Add(file);
            }
        }

        /// <summary>Opens the folder; null when it is missing.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            int jar = path.IndexOf("!assets/", StringComparison.Ordinal);
            string folder = jar < 0 ? path : Path.Combine(path.Substring(0, jar), path.Substring(jar + 8));
            return Directory.Exists(folder) ? new AssetBundle(folder) : null;
        }

        public bool Contains(string name)
        {
            return _files.ContainsKey(name);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return Load(name, typeof(T)) as T;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return _files.Keys.Select(n => Load(n, typeof(T))).OfType<T>().ToArray();
        }

        /// <summary>Later loads from this bundle give null. Assets already handed out stay usable (nothing is drawn here).</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            _unloaded = true;
            _loaded.Clear();
        }

        /// <summary>
        /// A .prefab file gives a template GameObject (built once, never wakes; the game Instantiates it) or a component
        /// of its root; TextAsset reads the file as UTF-8; any other asset type is a blank object named after the file.
        /// </summary>
        internal Object Load(string name, Type type)
        {
            if (_unloaded || !_files.TryGetValue(name, out List<string> paths))
            {
                return null;
            }
            string prefab = paths.Find(p => p.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase));
            bool wantsObject = type.IsAssignableFrom(typeof(GameObject));
            if (prefab != null && (wantsObject || typeof(Component).IsAssignableFrom(type)))
            {
                if (!_loaded.TryGetValue(prefab, out Object template))
                {
                    _loaded[prefab] = template = Prefab.Build(File.ReadAllText(prefab), true, prefab);
                }
                return wantsObject ? template : ((GameObject)template).GetComponent(type);
            }
            if (type.IsAbstract || type == typeof(GameObject) || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            string key = name + "|" + type.FullName;
            if (!_loaded.TryGetValue(key, out Object asset))
            {
                string file = paths.Find(p => p != prefab) ?? paths[0];
                asset = type == typeof(TextAsset) ? new TextAsset(File.ReadAllText(file)) : (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileNameWithoutExtension(file);
                _loaded[key] = asset;
            }
            return asset;
        }
    }
}
