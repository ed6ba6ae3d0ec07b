using Xunit;

// The start job (issue 10): the host goes from the bootstrap scene through the notice, login and loading to the farm.
public class StartTests
{
    [Fact]
    public void NewUserReachesTheFarmAndComesBackWithoutTheNotice()
    {
        using (var session = new HostSession())
        {
            var first = session.Run("wait 5", "tap BtnOk", "wait 20", "show");
            Assert.Contains("tapped BtnOk", first);
            Assert.Contains("[MainView]", first);
            Assert.Contains("TextLevel: lv:1", first);
            Assert.Contains("world: MainScene, block 461", first);
            var prefs = session.Prefs();
            Assert.Equal("player10001", prefs[StorageMgr.USER_NAME].GetString());
            Assert.Equal(10001, prefs[StorageMgr.USER_ID].GetInt32());

            var second = session.Run("wait 5", "tap BtnOk", "wait 20", "show");
            Assert.Contains("no such active object: BtnOk", second);
            Assert.Contains("world: MainScene, block 461", second);
            Assert.Equal(10001, session.Prefs()[StorageMgr.USER_ID].GetInt32());
        }
    }

    [Fact]
    public void WithTheServerOutOfReachTheGamePlaysOffline()
    {
        using (var session = new HostSession())
        {
            session.Env["FARM_SERVER_URL"] = "http://127.0.0.1:9";
            var output = session.Run("wait 2", "tap BtnOk", "wait 20", "show");
            Assert.Contains("world: MainScene, block 461", output);
            Assert.False(session.Prefs().ContainsKey(StorageMgr.USER_NAME));
        }
    }
}
