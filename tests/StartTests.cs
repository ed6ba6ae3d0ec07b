using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

// The start job (issue 10) and login (issue 11, job 2): the host goes from the bootstrap scene through the notice, login
// and loading to the farm; the next start logs the kept name in again, to the same server, without the notice.
public class StartTests
{
    [Fact]
    public void NewUserReachesTheFarmAndComesBackUnderTheKeptNameWithoutTheNotice()
    {
        using (var server = new GameServer.Server())
        using (var session = new HostSession())
        {
            session.Env["FARM_SERVER_URL"] = server.Start();
            var first = session.Run("wait 0.5", "tap BtnOk", "wait 1", "show");
            Assert.Contains("tapped BtnOk", first);
            Assert.Contains("[MainView]", first);
            Assert.Contains("TextLevel: lv:1", first);
            Assert.Contains("world: MainScene, block 461", first);
            var prefs = session.Prefs();
            Assert.Equal("player10001", prefs[StorageMgr.USER_NAME].GetString());
            Assert.Equal(10001, prefs[StorageMgr.USER_ID].GetInt32());

            // A login without the kept name would be registered anew by the same server, as player10002.
            var second = session.Run("wait 0.5", "tap BtnOk", "wait 1", "show");
            Assert.Contains("no such active object: BtnOk", second);
            Assert.Contains("world: MainScene, block 461", second);
            prefs = session.Prefs();
            Assert.Equal("player10001", prefs[StorageMgr.USER_NAME].GetString());
            Assert.Equal(10001, prefs[StorageMgr.USER_ID].GetInt32());
        }
    }

    [Fact]
    public void WithTheServerOutOfReachTheGamePlaysOffline()
    {
        using (var session = new HostSession())
        {
            session.Env["FARM_SERVER_URL"] = "http://127.0.0.1:9";
            var output = session.Run("wait 0.5", "tap BtnOk", "wait 1", "show");
            Assert.Contains("world: MainScene, block 461", output);
            Assert.False(session.Prefs().ContainsKey(StorageMgr.USER_NAME));

            // A server that answers the login with an empty body: the game goes on as offline.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            using (var empty = new HttpListener { Prefixes = { url } })
            {
                empty.Start();
                Task.Run(() => { while (true) empty.GetContext().Response.Close(); });
                session.Env["FARM_SERVER_URL"] = url;
                Assert.Contains("world: MainScene, block 461", session.Run("wait 1.5", "show"));
            }
            Assert.False(session.Prefs().ContainsKey(StorageMgr.USER_NAME));
        }
    }
}
