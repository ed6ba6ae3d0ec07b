// The host: plays Unity's part for the game. It sets up the engine stand-in, starts the game-server stand-in,
// builds each scene's root objects, runs frames and reads one command a line from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    private const string BootScene = "Boot";

    public static int Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Application.dataPath = FindAssets();
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FARM_SERVER_URL")))
        {
            var server = new GameServer.Server();
            server.RequireRealName = Environment.GetEnvironmentVariable("FARM_SERVER_IFSMRZ") == "1";
            Environment.SetEnvironmentVariable("FARM_SERVER_URL", server.Start());
        }

        RegisterScenes();
        EngineHost.LoadFirstScene(BootScene);
        EngineHost.RunFrame();
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            try
            {
                Console.WriteLine(Run(words[0], words.Length > 1 ? words[1] : ""));
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("bad arguments: " + line.Trim());
            }
        }
        EngineHost.Quit();
        Console.WriteLine("quit");
        return 0;
    }

    /// <summary>The assets folder: FARM_DATA, else the first assets/ found walking up from the program or the current folder.</summary>
    private static string FindAssets()
    {
        var set = Environment.GetEnvironmentVariable("FARM_DATA");
        if (!string.IsNullOrEmpty(set))
        {
            return set;
        }
        foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "assets", "xml_config")))
                {
                    return Path.Combine(dir.FullName, "assets");
                }
            }
        }
        return Path.GetFullPath("assets");
    }

    private static string Run(string command, string rest)
    {
        var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (command)
        {
            case "wait":
                float seconds = float.Parse(args[0], CultureInfo.InvariantCulture);
                EngineHost.RunSeconds(seconds);
                return "waited " + args[0] + " s";
            case "tap":
                return Tap(rest.Trim());
            case "type":
                var field = FindActive<InputField>(args[0]);
                if (field == null)
                {
                    return "no such active object: " + args[0];
                }
                field.text = rest.Trim().Substring(args[0].Length).Trim();
                EngineHost.RunFrame();
                return "typed into " + args[0];
            case "drag":
                if (!float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                {
                    return DragUi(args[0], float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture));
                }
                return Drag(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture),
                    float.Parse(args[2], CultureInfo.InvariantCulture));
            case "show":
                Show();
                return "shown";
            default:
                return "unknown command: " + command;
        }
    }

    /// <summary>Clicks the active object of that name (NAME#k: the k-th, depth first; else the last) as the EventSystem
    /// would: pointer down, up and click go to the first object from it upwards that handles each.</summary>
    private static string Tap(string name)
    {
        var target = FindActive(name);
        if (target == null)
        {
            return "no such active object: " + name;
        }
        var data = new PointerEventData(null) { position = new Vector2(Screen.width / 2f, Screen.height / 2f) };
        Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
        Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
        Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        EngineHost.RunFrame();
        return "tapped " + name;
    }

    /// <summary>The active object of that name (NAME#k: the k-th, depth first; else the last), or null.</summary>
    private static GameObject FindActive(string name)
    {
        var parts = name.Split('#');
        var found = Walk().Where(g => g.name == parts[0] && g.activeInHierarchy).ToList();
        return parts.Length < 2 ? found.LastOrDefault() : int.TryParse(parts[1], out var k) ? found.ElementAtOrDefault(k - 1) : null;
    }

    /// <summary>Drags a UI object as the EventSystem would: one OnDrag with the pointer's delta, to the first handler from it upwards.</summary>
    private static string DragUi(string name, float dx, float dy)
    {
        var target = FindActive(name);
        if (target == null)
        {
            return "no such active object: " + name;
        }
        var data = new PointerEventData(null) { position = new Vector2(Screen.width / 2f + dx, Screen.height / 2f + dy), delta = new Vector2(dx, dy) };
        Send<IDragHandler>(target, h => h.OnDrag(data));
        EngineHost.RunFrame();
        return "dragged " + name + " to " + target.transform.localPosition;
    }

    private static void Send<T>(GameObject target, Action<T> call)
    {
        for (var t = target.transform; t != null; t = t.parent)
        {
            var handlers = t.GetComponents<T>();
            if (handlers.Length > 0)
            {
                foreach (var h in handlers)
                {
                    call(h);
                }
                return;
            }
        }
    }

    /// <summary>Holds a touch that begins at the screen's centre, moves (dx, dy) pixels, stays there and ends.</summary>
    private static string Drag(float dx, float dy, float seconds)
    {
        var start = new Vector2(Screen.width / 2f, Screen.height / 2f);
        var end = start + new Vector2(dx, dy);
        EngineHost.SetTouch(start, TouchPhase.Began);
        EngineHost.RunFrame();
        EngineHost.SetTouch(end, TouchPhase.Moved);
        EngineHost.RunFrame();
        EngineHost.SetTouch(end, TouchPhase.Stationary);
        EngineHost.RunSeconds(seconds);
        EngineHost.SetTouch(end, TouchPhase.Ended);
        EngineHost.RunFrame();
        EngineHost.ClearTouch();
        EngineHost.RunFrame();
        return "dragged " + dx + " " + dy + " for " + seconds + " s";
    }

    /// <summary>Prints each active layer with its active texts and controls, then the world line.</summary>
    private static void Show()
    {
        foreach (var layer in Walk().Where(g => g.activeInHierarchy && g.GetComponent<LayerBase>() != null))
        {
            Console.WriteLine("[" + layer.GetComponent<LayerBase>().GetType().Name + "]");
            foreach (var go in Walk(layer.transform).Where(g => g.activeInHierarchy && Owner(g) == layer))
            {
                var text = go.GetComponent<Text>();
                if (text != null && text.enabled)
                {
                    Console.WriteLine("  " + go.name + ": " + text.text);
                }
                var button = go.GetComponent<Selectable>();
                if (button != null && !(button is Toggle) && !(button is Slider))
                {
                    // Its icon: its own Image's sprite, else the first child Image's (as BtnPlant's ImgPlant).
                    var sprite = go.GetComponent<Image>()?.sprite ?? go.GetComponentsInChildren<Image>().Select(i => i.sprite).FirstOrDefault(i => i != null);
                    Console.WriteLine("  " + go.name + " (button" + (sprite != null ? " " + sprite.name : "") + (button.enabled && button.IsInteractable() ? "" : ", off") + ")");
                }
                var toggle = go.GetComponent<Toggle>();
                if (toggle != null)
                {
                    Console.WriteLine("  " + go.name + " (toggle " + (toggle.isOn ? "on" : "off") + ")");
                }
                var slider = go.GetComponent<Slider>();
                if (slider != null)
                {
                    Console.WriteLine("  " + go.name + " (slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + ")");
                }
            }
        }
        // Texts on the canvas outside every layer: tips, and labels the game puts over the world.
        foreach (var go in Walk().Where(g => g.activeInHierarchy && Owner(g) == null && g.GetComponentInParent<UICanvas>() != null))
        {
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled)
            {
                Console.WriteLine("  " + go.transform.parent.name + "/" + go.name + ": " + text.text);
            }
        }
        var audio = Walk().Select(g => g.GetComponent<AudioSystem>()).FirstOrDefault(a => a != null);
        if (audio != null)
        {
            Console.WriteLine("audio: music " + (audio.Bgm.isPlaying ? "playing" : "stopped") + " at volume " + audio.Bgm.volume + ", sound at volume " + audio.Sound.volume);
        }
        var player = Singleton<WorldMgr>.Instance.GetPlayer();
        // At sea the player is the boat: its position (and its rocking tilt) stands for the block index.
        var boat = FishWorld.Instance != null ? FishWorld.Instance.GetFishingBoat() : null;
        Console.WriteLine("world: " + SceneManager.GetActiveScene().name + (boat != null ? ", boat at " + boat.position
            + " tilted " + Mathf.DeltaAngle(0, boat.localEulerAngles.z).ToString("0.0", CultureInfo.InvariantCulture) : ", block " + GameUtils.GetBlockIndex()));
        if (player == null)
        {
            return;
        }
        foreach (var mesh in Walk().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<TextMesh>()).Where(m => m != null))
        {
            if (Vector3.Distance(mesh.transform.position, player.transform.position) < 12f)
            {
                Console.WriteLine("  " + mesh.transform.parent?.name + "/" + mesh.name + ": " + mesh.text);
            }
        }
    }

    /// <summary>The nearest layer object above (or at) a UI object.</summary>
    private static GameObject Owner(GameObject go)
    {
        for (var t = go.transform; t != null; t = t.parent)
        {
            if (t.GetComponent<LayerBase>() != null)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    private static T FindActive<T>(string name) where T : Component
    {
        return Walk().Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<T>()).LastOrDefault(c => c != null);
    }

    /// <summary>Every live object, depth first, roots in creation order.</summary>
    private static IEnumerable<GameObject> Walk()
    {
        return EngineHost.Roots.SelectMany(r => Walk(r.transform));
    }

    private static IEnumerable<GameObject> Walk(Transform t)
    {
        yield return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
        {
            foreach (var g in Walk(t.GetChild(i)))
            {
                yield return g;
            }
        }
    }

    private static void RegisterScenes()
    {
        EngineHost.RegisterScene(BootScene, () => EngineHost.CreateRoot("FirstScene FirstScene"));
        EngineHost.RegisterScene("LoginScene", () =>
        {
            var canvas = EngineHost.CreateRoot(
                "UICanvas UICanvas\n" +
                "  LowerLayer\n" +
                "    LoginView LoginView LayerBase.btnClose=none\n" +
                "  NormalLayer\n" +
                "  UpperLayer\n" +
                "  PoolLayer\n" +
                "  Block inactive");
            var tdga = EngineHost.CreateRoot("TDGAScript TDGAScript");
            EngineHost.CreateRoot("EventSystem EventSystem");
            var starter = EngineHost.CreateRoot("Starter Starter Starter.uICanvas=none Starter.tDGAScript=none").GetComponent<Starter>();
            starter.uICanvas = canvas.GetComponent<UICanvas>();
            starter.tDGAScript = tdga.GetComponent<TDGAScript>();
        });
        EngineHost.RegisterScene("LoadingSence", () =>
        {
            var main = EngineHost.CreateRoot("Main Main Main.eventSystem=none Main.audioSystem=none").GetComponent<Main>();
            main.eventSystem = EngineHost.CreateRoot("EventSystem EventSystem").GetComponent<EventSystem>();
            main.audioSystem = EngineHost.CreateRoot("AudioSystem AudioSystem").GetComponent<AudioSystem>();
        });
        EngineHost.RegisterScene("MainScene", () =>
        {
            EngineHost.CreateRoot(
                "SceneWorld SceneWorld\n" +
                "  blockParent\n" +
                "  biologyParent\n" +
                "  Ornament");
            EngineHost.CreateRoot("MainCamera Camera OrbitCamera tag=MainCamera OrbitCamera.camera=MainCamera");
            // Tagged too: while a tree is shaken it is the enabled one, so Camera.main is this camera.
            EngineHost.CreateRoot("GameCamera Camera GameCamera tag=MainCamera Camera.enabled=false");
            // The ground's edge: a solid wall on each side of a farm cell (5 units wide, at column * 5, row * 5) with no cell beyond.
            var farm = Singleton<AutoConfig>.Instance.o_config_farm.Values;
            var edge = "Edge";
            foreach (var cell in farm)
            {
                foreach (var (dx, dz) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                {
                    if (!farm.Any(c => c._column == cell._column + dx && c._row == cell._row + dz))
                    {
                        edge += "\n  Wall BoxCollider BoxCollider.size=" + (dx == 0 ? 5 : 0.2) + ",2," + (dz == 0 ? 5 : 0.2) +
                            " Transform.localPosition=" + (cell._column * 5 + dx * 2.5) + ",1," + (cell._row * 5 + dz * 2.5);
                    }
                }
            }
            EngineHost.CreateRoot(edge);
        });
        EngineHost.RegisterScene("FishScene", () =>
        {
            // The boat starts at (15, 0, -35): the store lies south, a fish point north, and east and west a bridge
            // (levels 10 and 12) with a fish point behind it. A bridge's deck stands above the water, as high as the hull.
            EngineHost.CreateRoot(
                "FishWorld FishWorld\n" +
                "  FishCamera Camera FishCamera tag=MainCamera Transform.localEulerAngles=60,0,0\n" +
                "  BoatLines\n" +
                "    BoatLine0 BoatLine LineRenderer inactive BoatLine.Line=BoatLine0\n" +
                "    BoatLine1 BoatLine LineRenderer inactive BoatLine.Line=BoatLine1\n" +
                "    BoatLine2 BoatLine LineRenderer inactive BoatLine.Line=BoatLine2\n" +
                "    BoatLine3 BoatLine LineRenderer inactive BoatLine.Line=BoatLine3\n" +
                "  FishStore FishStore BoxCollider BoxCollider.isTrigger=true BoxCollider.size=4,4,4 Transform.localPosition=15,0,-50");
            EngineHost.CreateRoot(
                "FishBridges FishBridges\n" +
                "  Bridges\n" +
                "    Bridge0 FishBridge BoxCollider FishBridge.LimitLevel=10 BoxCollider.isTrigger=true BoxCollider.size=2,2,10 Transform.localPosition=30,0,-35\n" +
                "      Deck BoxCollider BoxCollider.center=0,1,0 BoxCollider.size=2,4,10\n" +
                "    Bridge1 FishBridge BoxCollider FishBridge.LimitLevel=12 BoxCollider.isTrigger=true BoxCollider.size=2,2,10 Transform.localPosition=0,0,-35\n" +
                "      Deck BoxCollider BoxCollider.center=0,1,0 BoxCollider.size=2,4,10");
            // The water behind each bridge, a pen 30 units wide, is closed off by walls but for the bridge (z -40 to -30).
            var sea = "Sea";
            foreach (var (x, side) in new[] { (30, 1), (0, -1) })
            {
                foreach (var (cx, cz, sx, sz) in new[] { (x, -25, 2, 10), (x, -45, 2, 10), (x + 15 * side, -20, 30, 2), (x + 15 * side, -50, 30, 2), (x + 30 * side, -35, 2, 30) })
                {
                    sea += "\n  Wall BoxCollider BoxCollider.center=0,1,0 BoxCollider.size=" + sx + ",4," + sz + " Transform.localPosition=" + cx + ",0," + cz;
                }
            }
            EngineHost.CreateRoot(sea);
            var infos = typeof(FishPoint).GetField("FishPointInfos", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // Each fish point with its (fish id, weight) pairs: small fish to the north, bigger ones behind the bridges.
            foreach (var (position, fish) in new[] { ("15,0,-15", new[] { (1, 3), (3, 1) }), ("45,0,-35", new[] { (2, 1), (3, 1) }), ("-15,0,-35", new[] { (2, 1) }) })
            {
                var point = EngineHost.CreateRoot("FishPoint FishPoint FishPoint.Range=3 FishPoint.CreateTime=3 FishPoint.MaxFishCount=5 Transform.localPosition=" + position);
                infos.SetValue(point.GetComponent<FishPoint>(), fish.Select(f => new FishPointInfo { fishId = f.Item1, weight = f.Item2 }).ToArray());
            }
        });
    }
}
