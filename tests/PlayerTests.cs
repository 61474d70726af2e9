using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

// The stand-in's state is static: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayerTests
{
    // The example's scene; after two frames vison has brought the player in and the player has started.
    internal static vison Load(int port)
    {
        // Time.timeScale is static and keys in other tests change it, so it is reset before every
        // scene.
        Time.timeScale = 1;
        var hud = Program.Scene(port);
        Frames(2);
        return hud;
    }

    internal static player Player(vison hud) => hud.player_clone.GetComponent<player>();

    internal static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Frame(0.02f);
            Thread.Sleep(1);
        }
    }

    internal static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    internal static NetworkStream Agent(int port)
    {
        // The player may not listen yet: a refused connection is retried every 50 ms, and after
        // 100 failures, about 5 s, the next one escapes the filter and fails the test.
        for (int i = 0; ; i++)
        {
            try
            {
                var client = new TcpClient();
                client.Connect(IPAddress.Loopback, port);
                var stream = client.GetStream();
                stream.ReadTimeout = 5000;
                return stream;
            }
            catch (SocketException) when (i < 100)
            {
                Thread.Sleep(50);
            }
        }
    }

    static void Send(player p, NetworkStream agent, string command)
    {
        // Comparing with the count taken before the write, not a fixed number, lets one player
        // serve several sends; the wait fails the test after 5 s.
        int handled = p.n_task;
        agent.Write(Encoding.ASCII.GetBytes(command));
        Assert.True(SpinWait.SpinUntil(() => p.n_task > handled, 5000));
    }

    // Runs frames until the player's next report reaches the agent.
    internal static string Report(NetworkStream agent)
    {
        // Up to 500 frames, 10 s of game time at 0.02 s each; then one Read of at most 1024 bytes
        // is taken as one whole report.
        for (int i = 0; i < 500 && !agent.DataAvailable; i++)
            Frames(1);
        var bytes = new byte[1024];
        return Encoding.ASCII.GetString(bytes, 0, agent.Read(bytes));
    }

    [Fact]
    public void AgentTurnsThePlayerReadsItsStateAndAnyOtherMessageCloses()
    {
        int port = FreePort();
        var p = Player(Load(port));
        var agent = Agent(port);
        Send(p, agent, "left");
        // The state is "0b" and seven bits, the first five zero; 14 is the points of platform 0,
        // where the player starts.
        Assert.Matches("^\\{\"estado\":\"0b00000[01]{2}\",\"recompensa\":14\\}$", Report(agent));
        Assert.InRange(p.transform.eulerAngles.y, 270, 359);

        Send(p, agent, "hello");
        // Any other command closes the connection: a Read of 0 bytes is the end of the stream.
        Assert.Equal(0, agent.Read(new byte[1024]));

        agent = Agent(port);
        Send(p, agent, "right");
        p.transform.position = new Vector3(20, 30, 0);
        Assert.Matches("^\\{\"estado\":\"0b00000[01]{2}\",\"recompensa\":1\\}$", Report(agent));
    }

    [Fact]
    public void PlatformUnderThePlayerGivesItsIdAndPoints()
    {
        var p = Player(Load(FreePort()));
        Assert.Equal(("0", "14"), (p.GetPlataform(false), p.GetPlataform(true)));
        p.transform.position = new Vector3(5, 5, 6);
        // (5, 5, 6) is over the upper row, x 4 to 6, at z 6 = 2 × (17 − 14), so plat17.
        Assert.Equal(("17", "12"), (p.GetPlataform(false), p.GetPlataform(true)));
        p.transform.position = new Vector3(20, 1, 0);
        // At x 20 only the floor, 100 wide around the origin, is below: no id and 1 point.
        Assert.Equal(("", "1"), (p.GetPlataform(false), p.GetPlataform(true)));
    }

    [Fact]
    public void AnalyzerCollectsTheFileNamesOfItsDirectory()
    {
        var directory = Directory.CreateTempSubdirectory();
        File.WriteAllText(Path.Combine(directory.FullName, "a.txt"), "");
        File.WriteAllText(Path.Combine(directory.FullName, "b.csv"), "");
        Host.Scene.Clear();
        var a = new GameObject("analyzer").AddComponent<analyzer>();
        a.directoryPath = directory.FullName;
        Frames(1);
        // fileList is private, so it is read by reflection; the names are sorted because a
        // directory lists its files in no set order.
        var files = (List<string>)typeof(analyzer).GetField("fileList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(a);
        Assert.Equal(new[] { "a.txt", "b.csv" }, files.Order());
    }

    [Fact]
    public void FallingToTheFloorRespawnsWithMinus100AndTheFinishWith300()
    {
        int port = FreePort();
        var p = Player(Load(port));
        var agent = Agent(port);
        // The first report is read and dropped so the next one read is the one after the fall.
        Report(agent);
        // x 3 lies between the rows (x −1 to 1 and 4 to 6), so the player drops to the floor and
        // is put back at the start.
        p.transform.position = new Vector3(3, 1, 4);
        Frames(60);
        Assert.Equal((0f, 1f, 0f), (p.transform.position.x, p.transform.position.y, p.transform.position.z));
        Assert.Contains("\"recompensa\":-100}", Report(agent));

        p.respawn = 5;
        p.transform.position = new Vector3(-3, 1, 4);
        Frames(60);
        // respawn 5 puts it on plat5, at z 2 × 5 = 10.
        Assert.Equal((0f, 1f, 10f), (p.transform.position.x, p.transform.position.y, p.transform.position.z));
        Report(agent);

        p.transform.position = new Vector3(0, 1, 26);
        Send(p, agent, "foward");
        Frames(60);
        Assert.EndsWith("\"recompensa\":300}", Report(agent));
    }

    [Fact]
    public void FowardMarchesToTheNextPlatformAndJumpEndsAfterLanding()
    {
        int port = FreePort();
        var p = Player(Load(port));
        var agent = Agent(port);
        Send(p, agent, "foward");
        Frames(60);
        Assert.InRange(p.transform.position.z, 1.9f, 2.1f);
        Assert.Equal("1", p.GetPlataform(false));

        Send(p, agent, "jump");
        float highest = 0;
        for (int i = 0; i < 40; i++, highest = Math.Max(highest, p.transform.position.y))
            Frames(1);
        Assert.True(highest > 1);
        Assert.False(p.jump_trigger);
        // Landing sets y to the platform's top, 0 + 1 / 2, plus half the player's unit box, 0.5:
        // exactly 1.
        Assert.Equal(1f, p.transform.position.y);
    }

    [Fact]
    public void VisionRaysMarkWhatTheyHit()
    {
        var p = Player(Load(FreePort()));
        Frames(1);
        Assert.Contains("1", p.distances);
        Assert.Contains("0", p.distances);
        Assert.All(p.distances, d => Assert.True(d == "0" || d == "1"));
    }
}
