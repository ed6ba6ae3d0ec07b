using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json;

/// <summary>
/// Runs the host's built program as its own process, as a user starts the game: its own PlayerPrefs file (kept
/// across runs of one session), its own game-server stand-in unless Env says otherwise, commands on standard input.
/// A session may start from a saved game written with Save.
/// </summary>
public sealed class HostSession : IDisposable
{
    public static readonly string Repo = FindRepo();
    public static readonly string Assets = Path.Combine(Repo, "assets");

    public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "farm-test-" + Guid.NewGuid().ToString("N") + ".json");
    public readonly Dictionary<string, string> Env = new Dictionary<string, string>();

    /// <summary>What the last run printed on standard error (the game's log).</summary>
    public string Log { get; private set; } = "";

    private static string FindRepo([CallerFilePath] string source = "")
    {
        return Path.GetDirectoryName(Path.GetDirectoryName(source));
    }

    /// <summary>Starts the host, feeds it the commands (one a line) and returns what it printed; throws when the game threw.</summary>
    public string Run(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["FARM_PREFS"] = PrefsPath;
        start.Environment["FARM_DATA"] = Assets;
        start.Environment["FARM_SEED"] = "7";
        start.Environment.Remove("FARM_SERVER_URL");
        foreach (var pair in Env)
        {
            start.Environment[pair.Key] = pair.Value;
        }
        using (var process = Process.Start(start))
        {
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            process.StandardInput.Close();
            if (!process.WaitForExit(180000))
            {
                process.Kill(true);
                throw new TimeoutException("host did not end: " + output.Result);
            }
            Log = error.Result;
            // A script exception (the engine prints "Exception: ...") breaks whatever job the run tries.
            int fault = Log.IndexOf("Exception: ", StringComparison.Ordinal);
            if (fault >= 0)
            {
                throw new InvalidOperationException("the game threw: " + Log.Substring(fault));
            }
            return output.Result;
        }
    }

    /// <summary>What each `show` of a run printed, in order: the lines between the command before it and "shown".</summary>
    public static string[] Shows(string output)
    {
        var echo = new Regex(@"^(waited|dragged|tapped|typed|no such active object|unknown command) ");
        return output.Split("\nshown").SkipLast(1).Select(part => string.Join("\n", part.Split('\n').Reverse()
            .TakeWhile(line => !echo.IsMatch(line)).Reverse())).ToArray();
    }

    /// <summary>The PlayerPrefs the last run left (ints and strings in one map).</summary>
    public Dictionary<string, JsonElement> Prefs()
    {
        var all = new Dictionary<string, JsonElement>();
        using (var doc = JsonDocument.Parse(File.ReadAllText(PrefsPath)))
        {
            foreach (var part in doc.RootElement.EnumerateObject())
            {
                foreach (var entry in part.Value.EnumerateObject())
                {
                    all[entry.Name] = entry.Value.Clone();
                }
            }
        }
        return all;
    }

    /// <summary>The saved game of the last run.</summary>
    public StorageData Saved()
    {
        return JsonConvert.DeserializeObject<StorageData>(Prefs()["STORAGE_DATA"].GetString());
    }

    /// <summary>
    /// Writes a saved game, as a player who has played longer has: the notice accepted, a user, the given flags
    /// (e.g. StorageMgr.STORYPLAYEND, FIRST_COMPLETE) and the game data.
    /// </summary>
    public void Save(StorageData data, params string[] flags)
    {
        var ints = new Dictionary<string, int> { [StorageMgr.AGREEMENT] = 1, [StorageMgr.USER_ID] = 10001 };
        foreach (var flag in flags)
        {
            ints[flag] = 1;
        }
        var strings = new Dictionary<string, string>
        {
            [StorageMgr.USER_NAME] = "player10001",
            ["STORAGE_DATA"] = JsonConvert.SerializeObject(data),
        };
        File.WriteAllText(PrefsPath, System.Text.Json.JsonSerializer.Serialize(new { ints, strings }));
    }

    /// <summary>A new session on a saved game past the story and the tutorial.</summary>
    public static HostSession Played(StorageData data)
    {
        var session = new HostSession();
        session.Save(data, StorageMgr.STORYPLAYEND, StorageMgr.FIRST_COMPLETE);
        return session;
    }

    /// <summary>The farm block the player stands on in one show ("world: MainScene, block N").</summary>
    public static string Block(string show)
    {
        return Regex.Match(show, @"world: MainScene, block (-?\d+)").Groups[1].Value;
    }

    /// <summary>A game past the story and the tutorial, with the start area and the given farm cells bought.</summary>
    public static StorageData PastTutorial(float gold, params int[] bought)
    {
        var data = new StorageData { GuideStep = eGuideStep.Count, GoldNum = gold };
        Buy(data, bought);
        return data;
    }

    /// <summary>Marks farm cells as bought (the price the farm table asks for each).</summary>
    public static void Buy(StorageData data, IEnumerable<int> cells)
    {
        var prices = FarmPrices();
        foreach (var cell in cells)
        {
            data.BlockLockMap[cell] = prices[cell];
        }
    }

    /// <summary>The n cheapest cells that cost something, for the open-block gates.</summary>
    public static int[] Cheapest(int n)
    {
        return FarmPrices().Where(p => p.Value > 0).OrderBy(p => p.Value).ThenBy(p => p.Key).Take(n).Select(p => p.Key).ToArray();
    }

    private static Dictionary<int, float> FarmPrices()
    {
        return XDocument.Load(Path.Combine(Assets, "xml_config", "farm.xml")).Root.Elements()
            .ToDictionary(r => (int)r.Attribute("index"), r => (float)r.Attribute("price"));
    }

    /// <summary>
    /// For in-process tests: sets the instance behind Singleton&lt;T&gt;.Instance (the type given is Singleton&lt;T&gt;) and
    /// returns the one it held; null makes the next Instance a new one, as in a new process.
    /// </summary>
    public static object SwapSingleton(Type singleton, object instance)
    {
        var field = singleton.GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        var old = field.GetValue(null);
        field.SetValue(null, instance);
        return old;
    }

    public void Dispose()
    {
        File.Delete(PrefsPath);
    }
}

/// <summary>
/// For in-process tests on the repo's assets: Application.dataPath on assets/ and the invariant culture, as the host
/// sets them, both put back when the test ends.
/// </summary>
public abstract class OnRepoAssets : IDisposable
{
    private readonly string _oldDataPath = UnityEngine.Application.dataPath;
    private readonly CultureInfo _oldCulture = CultureInfo.CurrentCulture;

    protected OnRepoAssets()
    {
        UnityEngine.Application.dataPath = HostSession.Assets;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    public virtual void Dispose()
    {
        UnityEngine.Application.dataPath = _oldDataPath;
        CultureInfo.CurrentCulture = _oldCulture;
    }
}
