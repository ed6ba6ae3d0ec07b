// Stand-in for UnityEngine.Application: the data folder setting and Quit, which ends the host's loop.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The folder of the game's assets: env FARM_DATA, else "assets" under the current folder. The host and tests set it.</summary>
        public static string dataPath { get; set; } =
            Environment.GetEnvironmentVariable("FARM_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "assets");

        public static void Quit() => EngineHost.QuitRequested = true;
    }
}
