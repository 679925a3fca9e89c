/*
 * Runs the multiplayer client against an in-process Servers instance and checks sessions, commands
 * and ratings. Boot copies the content into a temporary folder and lets a test rewrite
 * EvolveConfigs. It starts the servers from that copy and passes their host map and the
 * multiplayer switch to the game through environment variables. The servers answer on their own
 * time, so RunUntil mixes game frames with short sleeps, while WaitFor only sleeps. Game and
 * server log lines go into locked lists. Dispose stops the servers and clears the variables and
 * the static multiplayer flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AssetBundles;
using Networking;
using Rating;
using UnityEngine;
using Xunit;

// The multiplayer session (NetworkController, TcpConnect, the Cmd classes) and the ratings, against the game and rating
// servers of the servers stand-in started in-process on free ports, with the host's multiplayer setting on.
public class MultiplayerTests : IDisposable
{
    readonly StringWriter _output = new StringWriter();
    /// <summary>
    /// Filled by the log handler that Boot attaches, and read through Log under the same lock.
    /// </summary>
    readonly List<string> _log = new List<string>();
    /// <summary>
    /// Filled by the servers' Log callback, which may run off the test's thread, so every access
    /// locks it.
    /// </summary>
    readonly List<string> _serverLog = new List<string>();
    Servers _servers;

    public void Dispose()
    {
        if (_servers != null) _servers.Dispose();
        Thread.Sleep(100);                            // the game's connections read their end before the next game starts
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", null);
        Environment.SetEnvironmentVariable("GAME_MULTIPLAYER", null);
        MySingleton.isMultiplayer = false;            // as in a new process: the other tests play alone
    }

    // The servers stand-in (its config edited by the test), multiplayer on, the main menu booted with the content loaded.
    List<string> Boot(Func<string, string> editConfig = null)
    {
        // Each Boot works on its own copy of the content, so a test's config edit touches no other
        // test.
        string folder = Directory.CreateTempSubdirectory("content").FullName;
        string content = Path.Combine(AppContext.BaseDirectory, "content");
        foreach (string file in Directory.GetFiles(content, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(folder, Path.GetRelativePath(content, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // EvolveConfigs is read, passed through editConfig and written back before the servers
        // start.
        string config = Path.Combine(folder, "EvolveConfigs");
        if (editConfig != null) File.WriteAllText(config, editConfig(File.ReadAllText(config)));
        // SERVERS_CONTENT points the servers at the copy only while they start, and is then
        // cleared.
        Environment.SetEnvironmentVariable("SERVERS_CONTENT", folder);
        _servers = Servers.Start(true);
        Environment.SetEnvironmentVariable("SERVERS_CONTENT", null);
        _servers.Log = line => { lock (_serverLog) _serverLog.Add(line); };
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", _servers.HostMap);
        Environment.SetEnvironmentVariable("GAME_MULTIPLAYER", "1");
        List<string> exceptions = StartTests.Boot();
        // Attached after Boot, so only messages from then on are collected.
        Application.logMessageReceived += (text, stack, type) => { lock (_log) _log.Add(text); };
        // Runs frames until the island_east bundle is loaded, so each test starts with the content
        // in place.
        RunUntil(() => AssetBundleManager.IsBundleLoaded("island_east"));
        return exceptions;
    }

    // New game: the player spawns, signs in and the session starts.
    void StartSession()
    {
        GameHost.Execute("click LevelLoader.LoadLevelUnstatic GameScene", _output);   // a continued game: the player is in play (no new-game cutscene)
        // Waits until the controller exists and reports its person token ready.
        RunUntil(() => NetworkController.HasInstance && NetworkController.Instance.PersonTokenReady);
    }

    // Frames until the condition holds; the servers answer in real time.
    void RunUntil(Func<bool> done)
    {
        // Up to 1000 rounds of five frames and a 5 ms sleep; the final assert fails the test if
        // the condition never held.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            GameHost.Execute("frames 5", _output);
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    static void WaitFor(Func<bool> done)
    {
        // Sleeps only, up to 400 × 5 ms = 2 s, for conditions the servers or connections make true
        // without game frames.
        for (int i = 0; i < 400 && !done(); i++) Thread.Sleep(5);
        Assert.True(done());
    }

    string[] Log()
    {
        lock (_log) return _log.ToArray();
    }

    string[] ServerLog(string what)
    {
        // Returns a copy of the matching lines, so callers can count them while the servers keep
        // logging.
        lock (_serverLog) return _serverLog.Where(l => l.Contains(what)).ToArray();
    }

    // Five seconds of heartbeats while the replies come in.
    void Heartbeats()
    {
        // 50 rounds of five frames make 250 frames, five seconds at the 50 frames a second the
        // position test counts on.
        for (int i = 0; i < 50; i++)
        {
            GameHost.Execute("frames 5", _output);
            Thread.Sleep(2);
        }
    }

    // The commands that the game's connection holds until their replies come.
    static List<CommandProcessor> Waiting()
    {
        // Reads TcpConnect's private _commands list by reflection and returns the list itself, so
        // later reads see entries leave as replies arrive.
        return (List<CommandProcessor>)typeof(TcpConnect).GetField("_commands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NetworkController.Instance.TcpServer);
    }

    static int FreePort()
    {
        // Port 0 lets the OS pick a free port; once the listener stops, nothing listens there, so
        // a connect to it fails.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // A binary reply as a command processor of the game takes it (a second player's client).
    class Reply : CommandProcessor
    {
        public byte[] Data;
        /// <summary>
        /// Replies reach this processor by the command name given here.
        /// </summary>
        public Reply(string name) { CommandName = name; }
        /// <summary>
        /// Keeps the raw reply bytes and returns true for every reply.
        /// </summary>
        public override bool ProcessCommand(byte[] data) { Data = data; return true; }
    }

    [Fact]
    public void SignInCreatesAnAccountAndAPersonAndTheHeartbeatSendsThePlayersPositionEveryTenthOfASecond()
    {
        var exceptions = Boot();
        StartSession();
        NetworkController network = NetworkController.Instance;

        Assert.True(MySingleton.isMultiplayer);
        Assert.True(network.AccountId > 0);
        Assert.Equal(GooglePlayManager.Instance.player.name, network.AccountInfo.accountName);
        // The server's log line for the new person carries the ids the client received, with the
        // default name and looks.
        Assert.Contains("game newPerson: person " + network.PersonId + " 'Dragon' of account " + network.AccountId + " (gender 0, skin colour 1, face 0)", ServerLog("newPerson"));

        // Moves the player, then runs 50 frames (one second), which should give ten location
        // heartbeats, one each tenth of a second.
        PlayerStats.instance.transform.position = new Vector3(12, 0, 7);
        GameHost.Execute("frames 50", _output);    // one second
        WaitFor(() => ServerLog(" at (12.0, ").Length >= 10);
        // WaitFor lets the server log catch up, and the extra 50 ms would reveal an eleventh line
        // before the exact count is checked.
        Thread.Sleep(50);

        Assert.Equal(10, ServerLog(" at (12.0, ").Length);
        Assert.All(ServerLog(" at (12.0, "), l => Assert.StartsWith("game changePersonLocation: person " + network.PersonId + " at (12.0, ", l));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ASecondPlayerAppearsAsAnOpponentAndFollowsHisPositions()
    {
        var exceptions = Boot();
        StartSession();
        // A second client built with the game's own private key and IV fields, read by reflection,
        // so it talks to the server as the game does.
        var second = new TcpConnect((string)typeof(NetworkController).GetField("CRYPT_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null),
            (string)typeof(NetworkController).GetField("INITIALIZATION_VECTOR", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        second.Connect();
        var account = new Reply("newAccount");
        second.SendCommand(account, new CmdCreateNewAccount().MemoryData("second", "second@host", "", "", "", "", 0, "second-device"));
        WaitFor(() => account.Data != null);
        var person = new Reply("newPerson");
        // The account reply holds the new account id as an Int64 in bytes 1 to 8, which the person
        // command needs.
        second.SendCommand(person, new CmdCreateNewPerson().MemoryData("Rival", 1, 0, 0, BitConverter.ToInt64(account.Data, 1)));
        WaitFor(() => person.Data != null);
        // The person reply's token is a length-prefixed string starting at byte 9, read with
        // BinaryReader.ReadString.
        string token = new BinaryReader(new MemoryStream(person.Data, 9, person.Data.Length - 9)).ReadString();

        // A location sent for the second person makes an Opponent appear in the game at (30, 0,
        // 30).
        second.SendCommand(new CmdChangePersonLocation().Data(token, "second-device", new Vector3(30, 0, 30), Quaternion.identity, Vector3.forward, ""));
        RunUntil(() => GameObject.Find("Opponent(Clone)") != null);
        Assert.Equal(new Vector3(30, 0, 30), GameObject.Find("Opponent(Clone)").transform.position);

        second.SendCommand(new CmdChangePersonLocation().Data(token, "second-device", new Vector3(40, 0, 30), Quaternion.identity, Vector3.forward, ""));
        // Refreshing the environment must move the existing opponent to x 40 rather than create a
        // second one, and the server must always find a person by token.
        GameHost.Execute("click NetworkController.InitializeEnvironment", _output);   // the list around this player's person
        RunUntil(() => GameObject.Find("Opponent(Clone)").transform.position.x > 39.9f);
        Assert.Single(EngineHost.Objects, g => g.name == "Opponent(Clone)");
        Assert.Empty(ServerLog("no person has the token"));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ASavedRatingIsReadBackFromTheRatingServer()
    {
        var exceptions = Boot();
        StartSession();

        // Connects to the rating server, saves an example rating, and waits for the game to log it
        // read back.
        GameHost.Execute("click NetworkController.RatingConnect", _output);
        GameHost.Execute("click NetworkController.SaveRatingExamle", _output);
        RunUntil(() => Log().Contains("Rating 1: 1 rows"));

        Assert.Contains("1. " + SystemInfo.deviceUniqueIdentifier + " (Russia) 1", Log());
        // RatingSaved is expected to read false once the rating has been read back.
        Assert.False(NetworkController.Instance.RatingSaved);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void RatingCountersAddUpAndAreKeptInThePrefsInTypeOrder()
    {
        StartTests.Boot();

        // Counters are stored in the prefs as one semicolon-separated string in rating-type order.
        // HUNTERS gets 1 + 2 = 3 in the third place and RESOURCE 5 in the fourth, so an ApplyValue
        // without an amount adds one.
        RatingController.Instance.ApplyValue(RatingType.HUNTERS);
        RatingController.Instance.ApplyValue(RatingType.RESOURCE, 5);
        RatingController.Instance.ApplyValue(RatingType.HUNTERS, 2);
        var data = new RatingData();
        data.Load();

        Assert.Equal("0;0;3;5;", PlayerPrefs.GetString("rt_data"));
        Assert.Equal(3, data.GetValue(RatingType.HUNTERS));
        Assert.Equal(0, data.GetValue(RatingType.VIP));
        // Drop zeroes every counter and writes the zeros back to the prefs.
        data.Drop();
        Assert.Equal("0;0;0;0;", PlayerPrefs.GetString("rt_data"));
    }

    [Fact]
    public void WithThePrimaryServerDownTheSessionRunsOnTheSecondary()
    {
        int down = FreePort();
        // Replaces the Primary entry's placeholder with the closed port; the search text must
        // match the config exactly, or Replace leaves it unchanged and the session would run on
        // the primary.
        var exceptions = Boot(config => config.Replace("\"Primary\": { \"IPAdress\": \"127.0.0.1\", \"Port\": $MultiplayerServer }",
            "\"Primary\": { \"IPAdress\": \"127.0.0.1\", \"Port\": " + down + " }"));
        StartSession();
        Heartbeats();

        // The connect failure on the closed port is logged with this prefix.
        Assert.Contains(Log(), l => l.StartsWith("###### connect exeption : ip : 127.0.0.1 port : " + down));
        WaitFor(() => Waiting().Count <= 3);    // one receive at a time: every reply taken, whole
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ACommandSentWhileDisconnectedGoesOnceTheReconnectReachesTheOtherServer()
    {
        // A real listener takes the primary's place, so the client's first connect succeeds before
        // the primary goes away.
        var primary = new TcpListener(IPAddress.Loopback, 0);
        primary.Start();
        int port = ((IPEndPoint)primary.LocalEndpoint).Port;
        var exceptions = Boot(config => config.Replace("\"Primary\": { \"IPAdress\": \"127.0.0.1\", \"Port\": $MultiplayerServer }",
            "\"Primary\": { \"IPAdress\": \"127.0.0.1\", \"Port\": " + port + " }"));
        var client = new TcpConnect((string)typeof(NetworkController).GetField("CRYPT_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null),
            (string)typeof(NetworkController).GetField("INITIALIZATION_VECTOR", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        client.Connect();                                  // on the primary
        TcpClient accepted = primary.AcceptTcpClient();
        // Closing the client's socket leaves it disconnected, so the command below has to go
        // through a reconnect.
        client.CloseSocket();
        primary.Stop();                                    // the primary goes down: the reconnect's connect fails on it
        accepted.Close();

        var account = new Reply("newAccount");
        client.SendCommand(account, new CmdCreateNewAccount().MemoryData("player", "player@host", "", "", "", "", 0, "device"));
        RunUntil(() => account.Data != null);              // sent on the secondary once connected, and answered
        // The reconnect's failed attempt on the old primary port is logged before the command
        // reaches the secondary.
        Assert.Contains(Log(), l => l.Contains("Socket connect exception") && l.Contains("port : " + port));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void RepliesReachTheirCommandsByNameOrFirstByteAndLeaveTheWaitingList()
    {
        var exceptions = Boot();
        StartSession();
        Heartbeats();

        List<CommandProcessor> waiting = Waiting();
        // The list is shared, so WaitFor sees it shrink as replies arrive.
        WaitFor(() => waiting.Count <= 3);
        // left waiting: only the commands the stand-in holds no table for, none of the 100 heartbeat commands
        Assert.Equal(new[] { "getCraftRecord", "getShopItem", "getSource" }, waiting.Select(c => c.CommandName).OrderBy(n => n).ToArray());

        // crafts on the server from the inventory each hands it: each takes its recipe's 2 sticks of the 5 picked up after
        // signing in and runs its 2 s
        Func<int, int> count = id => InventoryDB.inventoryDB.GetRecord(id)?.count ?? 0;
        // Five sticks added; each craft of item 51 takes two, so two crafts leave 5 − 4 = 1.
        InventoryDB.inventoryDB.AddItem(14, 5, true);
        GameHost.Execute("click WorkTable(Clone):GameWorkbench.Use", _output);
        GameHost.Execute("click CraftManager.SetInfo 51", _output);
        // Each craft runs two seconds on the server: after 50 frames the new item is not there
        // yet, and RunUntil waits for it.
        for (int made = 1; made <= 2; made++)
        {
            GameHost.Execute("click CraftManager.Craft", _output);
            GameHost.Execute("frames 50", _output);
            Assert.Equal(made - 1, count(51));
            RunUntil(() => count(51) == made);
        }
        Assert.Equal(1, count(14));
        // The server never lacked sticks for a recipe.
        Assert.Empty(ServerLog("too few ingredients"));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ACommandWhoseReplyNeverComesDoesNotBlockTheGame()
    {
        // A listener that accepts the game's connection but never replies.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        int port = ((IPEndPoint)silent.LocalEndpoint).Port;
        Task<TcpClient> game = silent.AcceptTcpClientAsync();
        try
        {
            // Every occurrence of $MultiplayerServer in the config is replaced, so each server
            // entry using it points at the silent listener.
            var exceptions = Boot(config => config.Replace("$MultiplayerServer", port.ToString()));
            GameHost.Execute("click LevelLoader.NewGame GameScene", _output);
            RunUntil(() => NetworkController.HasInstance && NetworkController.Instance.TcpServer != null);

            // ChangeAccount runs on a pool thread and must return true within 2 s with no reply,
            // and ten frames must still run: waiting for a reply blocks neither the caller nor the
            // game.
            Task<bool> change = Task.Run(() => NetworkController.Instance.ChangeAccount("player", "external"));
            Assert.True(change.Wait(2000));
            Assert.True(change.Result);
            int frame = Time.frameCount;
            GameHost.Execute("frames 10", _output);
            Assert.Equal(frame + 10, Time.frameCount);
            // With no reply, the account token is never marked ready.
            Assert.False(NetworkController.Instance.AccountTokenReady);
            Assert.Empty(exceptions);
        }
        finally
        {
            if (game.Wait(2000)) { game.Result.Client.Shutdown(SocketShutdown.Both); game.Result.Close(); }   // the game reads the end
            silent.Stop();
            // A short pause lets the game read the closed connection before Dispose.
            Thread.Sleep(50);
        }
    }
}
