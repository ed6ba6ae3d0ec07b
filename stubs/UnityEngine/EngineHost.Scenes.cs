// Stand-in for Unity's scene files: the host builds each scene root object from prefab text.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>
        /// Builds one root object tree from prefab text and binds its fields. It wakes when the enclosing scene build
        /// (or DeferWake scope) ends; outside one, before this returns.
        /// </summary>
        public static GameObject CreateRoot(string prefabText)
        {
            using (EngineLoop.DeferWake())
            {
                return Prefab.Build(prefabText, false, "scene root");
            }
        }
    }
}
