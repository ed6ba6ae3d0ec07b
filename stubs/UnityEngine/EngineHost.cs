// Stand-in for the Unity player itself: the surface the host program and the tests drive the engine through.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Set by Application.Quit; the host ends its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Every live root object (the active scene's and the DontDestroyOnLoad ones), in creation order.</summary>
        public static IEnumerable<GameObject> Roots => EngineLoop.roots.Where(g => !g.destroyed).OrderBy(g => g.serial).ToList();

        /// <summary>The builder creates the scene's root objects.</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.Builders[name] = build;

        /// <summary>Builds the scene now, as a scene switch, and makes it the active one.</summary>
        public static void LoadFirstScene(string name)
        {
            if (!SceneManager.Builders.ContainsKey(name))
            {
                throw new ArgumentException("No scene registered as " + name);
            }
            SynchronizationContext.SetSynchronizationContext(EngineLoop.Context);
            SceneManager.Switch(name);
        }

        public static void RunFrame() => EngineLoop.Frame();

        /// <summary>Runs frames of 1/60 s until that much game time has passed (or the game asks to quit).</summary>
        public static void RunSeconds(float seconds)
        {
            for (int frames = (int)Math.Ceiling(seconds * 60.0 - 1e-4); frames > 0 && !QuitRequested; frames--)
            {
                EngineLoop.Frame();
            }
        }

        /// <summary>Sends OnApplicationQuit to every woken script, then saves PlayerPrefs, as Unity does on quitting.</summary>
        public static void Quit()
        {
            EngineLoop.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Sends OnApplicationPause(paused) to every woken script.</summary>
        public static void Pause(bool paused) => EngineLoop.Broadcast("OnApplicationPause", paused);

        /// <summary>What Input reports from the next read: one touch.</summary>
        public static void SetTouch(Vector2 position, TouchPhase phase) => Input.held = new Touch { position = position, phase = phase };

        public static void ClearTouch() => Input.held = null;

        /// <summary>
        /// For in-process tests: every object is gone at once (no callbacks), scenes, coroutines, posted callbacks, touch,
        /// time and the quit flag are cleared, logging is on, PlayerPrefs rereads its file; EngineLoop.OnReset tells the other parts.
        /// </summary>
        public static void Reset() => EngineLoop.Reset();
    }
}
