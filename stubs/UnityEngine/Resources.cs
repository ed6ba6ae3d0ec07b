// Stand-in for Unity's Resources: Load("a/b") reads <Application.dataPath>/Resources/a/b.* as an asset bundle file.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, AssetBundle> _folders = new Dictionary<string, AssetBundle>();

        static Resources()
        {
            EngineLoop.OnReset += _folders.Clear;
        }

        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Application.dataPath, "Resources", path);
            string folder = Path.GetDirectoryName(file);
            if (!_folders.TryGetValue(folder, out AssetBundle bundle))
            {
                _folders[folder] = bundle = Directory.Exists(folder) ? new AssetBundle(folder) : null;
            }
            // Unity searches every folder named Resources in the project, but this stub reads only
            // the one directly under Application.dataPath, so assets kept in other Resources
            // folders give null here.
            return bundle == null ? null : bundle.Load(Path.GetFileName(file), typeof(T)) as T;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest(Load<T>(path));
        }
    }

    /// <summary>Done at once: the asset is read when the request is made.</summary>
    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
        }

        public Object asset { get; }
    }
}
