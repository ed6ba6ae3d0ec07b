/*
 * Runs GameNetMgr's request coroutines against a local GameServer, and ADMgr's rewarded video,
 * inside the engine host with frames pumped by hand. The constructor resets the host, starts the
 * server and points FARM_SERVER_URL at it; Dispose stops the server and puts the old value back.
 * Call starts a coroutine on a bare NetRunner and runs frames until one of its two callbacks
 * fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Farm.NetRequest;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// The game's server calls (GameNetMgr against its own server stand-in) and the rewarded video (ADMgr).
public class NetTests : IDisposable
{
    private readonly GameServer.Server _server = new GameServer.Server();
    /// <summary>
    /// Read when the fixture is built, before the constructor overwrites the variable, so Dispose
    /// can restore it, including null when it was unset.
    /// </summary>
    private readonly string _oldUrl = Environment.GetEnvironmentVariable("FARM_SERVER_URL");
    private readonly NetRunner _runner;

    /// <summary>
    /// An empty behaviour, used only as something to run coroutines on.
    /// </summary>
    public class NetRunner : MonoBehaviour
    {
    }

    public NetTests()
    {
        EngineHost.Reset();
        EngineHost.RunFrame();
        Environment.SetEnvironmentVariable("FARM_SERVER_URL", _server.Start());
        _runner = new GameObject("Net").AddComponent<NetRunner>();
    }

    public void Dispose()
    {
        _server.Stop();
        Environment.SetEnvironmentVariable("FARM_SERVER_URL", _oldUrl);
        EngineHost.Reset();
    }

    /// <summary>Runs the call as a coroutine until it answers; the answer never comes in the frame it was sent.</summary>
    private (string ok, string err) Call(Func<Action<string>, Action<string>, IEnumerator> call)
    {
        string ok = null, err = null;
        // Frame at sending; the check after the loop proves the answer came in a later frame.
        int sent = Time.frameCount;
        _runner.StartCoroutine(call(s => ok = s, e => err = e));
        // The coroutine's first step runs inside StartCoroutine, so neither callback may have
        // fired yet.
        Assert.True(ok == null && err == null);
        // Ten frames at most; if neither callback fires by then, both values come back null and
        // the caller's asserts fail.
        for (int i = 0; i < 10 && ok == null && err == null; i++)
        {
            EngineHost.RunFrame();
        }
        Assert.True(Time.frameCount > sent);
        return (ok, err);
    }

    private LoginData Login(Player player)
    {
        var (ok, err) = Call((o, e) => GameNetMgr.LoginUser(player, o, e));
        Assert.Null(err);
        return JsonConvert.DeserializeObject<LoginData>(ok);
    }

    [Fact]
    public void LoginUser_RegistersNewUsersAndLogsAKnownNameInUnderItsId()
    {
        LoginData first = Login(new Player { imei = "device-a", channel = "local" });
        LoginData second = Login(new Player { imei = "device-b", channel = "local" });
        // Only the name is given, no imei, so getting the first userid back shows the server
        // looked the name up.
        LoginData again = Login(new Player { username = first.player.username, channel = "local" });

        Assert.False(string.IsNullOrEmpty(first.player.username));
        Assert.NotEqual(first.player.userid, second.player.userid);
        Assert.NotEqual(first.player.username, second.player.username);
        Assert.Equal(first.player.userid, again.player.userid);
    }

    [Fact]
    public void SendUserIndentity_RefusesAnEmptyNameAndAcceptsAValidOne()
    {
        int Code(string name, string idNo)
        {
            var (ok, err) = Call((o, e) => GameNetMgr.SendUserIndentity(1, "local", name, idNo, o, e));
            Assert.Null(err);
            return Convert.ToInt32(JsonConvert.DeserializeObject<Dictionary<string, object>>(ok)["errorcode"]);
        }

        // The transport succeeds in both calls (err stays null); an empty name must give an error
        // code other than 0 and -1, the same id with a name gives 0.
        Assert.DoesNotContain(Code("", "110101199003070011"), new[] { 0, -1 });
        Assert.Equal(0, Code("张三", "110101199003070011"));
    }

    [Fact]
    public void LoginUser_WithNoServerListeningOrNoneSet_EndsInErrWithAnEmptyText()
    {
        // A stopped server first, then no URL at all; both runs must reach the error callback with
        // empty text.
        _server.Stop();
        var down = Call((o, e) => GameNetMgr.LoginUser(new Player(), o, e));
        Environment.SetEnvironmentVariable("FARM_SERVER_URL", null);
        var unset = Call((o, e) => GameNetMgr.LoginUser(new Player(), o, e));

        // The ?? fails this check if either run produced ok text.
        Assert.Null(down.ok ?? unset.ok);
        Assert.Equal("", down.err);
        Assert.Equal("", unset.err);
    }

    [Fact]
    public void ShowVideoSimplicity_MasksTheScreenAndRewardsOnceInAFrameWhenTheVideoIsWatched()
    {
        GameObject mask = EngineHost.CreateRoot("Canvas UICanvas").transform.Find("Block").gameObject;
        int shown = Ads.AdNetwork.VideosShown;
        var rewardFrames = new List<int>();
        // Kept so the reward records -1 if it runs on another thread, which the positive-frame
        // check rules out.
        int thread = Environment.CurrentManagedThreadId;

        Singleton<ADMgr>.Instance.ShowVideoSimplicity(() => rewardFrames.Add(Environment.CurrentManagedThreadId == thread ? Time.frameCount : -1));
        Assert.True(mask.activeSelf);
        Assert.Empty(rewardFrames);
        // Half a second of frames lets the video finish; then one more video counted, exactly one
        // reward, and the mask hidden again.
        EngineHost.RunSeconds(0.5f);

        Assert.Equal(shown + 1, Ads.AdNetwork.VideosShown);
        Assert.True(Assert.Single(rewardFrames) > 0);
        Assert.False(mask.activeSelf);
    }
}
