// Stand-in for UnityEngine.SceneManagement: scenes are builders the host registers; a load switches at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    /// <summary>
    /// A switch destroys every root not kept by DontDestroyOnLoad, then runs the scene's builder inside a DeferWake scope,
    /// so the new objects wake together when it returns. An async load reports progress 0.9 after a frame and switches
    /// at the end of the first frame that finds allowSceneActivation true.
    /// </summary>
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly List<SceneLoad> Loads = new List<SceneLoad>();
        private static string _active = "", _pending;

        private sealed class SceneLoad : AsyncOperation
        {
            internal readonly string scene;

            internal SceneLoad(string scene)
            {
                this.scene = scene;
                isDone = false;
                progress = 0f;
            }
        }

        public static Scene GetActiveScene() => new Scene(_active);

        public static void LoadScene(string sceneName)
        {
            if (Known(sceneName))
            {
                _pending = sceneName;
            }
        }

        /// <summary>Null (with an error logged) for a scene that is not registered, as Unity does for one not in the build.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Known(sceneName))
            {
                return null;
            }
            var load = new SceneLoad(sceneName);
            Loads.Add(load);
            return load;
        }

        private static bool Known(string sceneName)
        {
            if (Builders.ContainsKey(sceneName))
            {
                return true;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return false;
        }

        /// <summary>At most one switch a frame: a LoadScene first, else the oldest async load once it may activate.</summary>
        internal static void EndOfFrame()
        {
            if (_pending != null)
            {
                string scene = _pending;
                _pending = null;
                Switch(scene);
            }
            else if (Loads.Count > 0)
            {
                SceneLoad load = Loads[0];
                load.progress = 0.9f;
                if (load.allowSceneActivation)
                {
                    Loads.RemoveAt(0);
                    Switch(load.scene);
                    load.progress = 1f;
                    load.isDone = true;
                }
            }
        }

        internal static void Switch(string scene)
        {
            foreach (GameObject root in EngineLoop.roots.ToArray())
            {
                if (!root.keep)
                {
                    EngineLoop.DestroyNow(root);
                }
            }
            _active = scene;
            using (EngineLoop.DeferWake())
            {
                Builders[scene]();
            }
        }

        internal static void Reset()
        {
            Builders.Clear();
            Loads.Clear();
            _active = "";
            _pending = null;
        }
    }
}
