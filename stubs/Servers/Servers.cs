// Stand-in for the game's remote servers: the settings (ports, content folder), the endpoints the server config names, and
// the server parts, one file each, listening on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public sealed class Servers : IDisposable
{
    // The servers the config names, each on the port of its setting SERVERS_<NAME>_PORT (else the default); "Bundles" is the
    // HTTP server (config, content and banner files).
    static readonly string[] Names = { "Bundles", "MultiplayerServer", "Ratings", "Billings", "CrossPromo" };
    static readonly int[] DefaultPorts = { 8480, 8481, 8482, 8483, 8484 };

    // The hosts the game names for its HTTP servers (config, content, old banners): GAME_HOST_MAP points them here.
    static readonly string[] HttpHosts = { "203.0.113.10", "203.0.113.8", "banners.example" };

    public readonly Dictionary<string, int> Ports = new Dictionary<string, int>();
    public readonly string ContentFolder;
    public Action<string> Log = delegate { };
    public volatile byte BillingStatus;   // the billing verifier's answer: 0 Error (not paid); only test code switches it
    readonly List<IDisposable> _listeners = new List<IDisposable>();

    Servers(bool anyFreePort)
    {
        for (int i = 0; i < Names.Length; i++)
        {
            string setting = Environment.GetEnvironmentVariable("SERVERS_" + Names[i].ToUpperInvariant() + "_PORT");
            Ports[Names[i]] = anyFreePort ? 0 : string.IsNullOrEmpty(setting) ? DefaultPorts[i] : int.Parse(setting);
        }
        string folder = Environment.GetEnvironmentVariable("SERVERS_CONTENT");
        ContentFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? Path.Combine(AppContext.BaseDirectory, "content") : folder);
    }

    /// <summary>Starts every part; with anyFreePort each listens on a free port (tests), else on its setting.</summary>
    public static Servers Start(bool anyFreePort)
    {
        var servers = new Servers(anyFreePort);
        new HttpServer(servers);
        new BillingServer(servers);
        new GameServer(servers);
        new RatingServer(servers);
        new CrossPromoStats(servers);
        return servers;
    }

    /// <summary>A listener on 127.0.0.1 at the named server's port; the port taken is what the config then names.</summary>
    public TcpListener Listen(string name)
    {
        var listener = new TcpListener(IPAddress.Loopback, Ports[name]);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);   // a restart binds past TIME_WAIT
        listener.Start();
        Ports[name] = ((IPEndPoint)listener.LocalEndpoint).Port;
        _listeners.Add(listener.Server);
        return listener;
    }

    /// <summary>Listens at the named server's port and serves each client on a thread of its own (serving may block for the
    /// connection's life), until the listener is stopped.</summary>
    public void Accept(string name, Action<TcpClient> serve)
    {
        TcpListener listener = Listen(name);
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Factory.StartNew(() => serve(client), TaskCreationOptions.LongRunning);
            }
        });
    }

    public string HostMap
    {
        get { return string.Join(",", HttpHosts.Select(h => h + "=127.0.0.1:" + Ports["Bundles"])); }
    }

    /// <summary>The server config (content folder's EvolveConfigs) with each $Name replaced by that server's port.</summary>
    public string Config()
    {
        string text = File.ReadAllText(Path.Combine(ContentFolder, "EvolveConfigs"));
        foreach (KeyValuePair<string, int> p in Ports) text = text.Replace("$" + p.Key, p.Value.ToString());
        return text;
    }

    public void Dispose()
    {
        foreach (IDisposable listener in _listeners) listener.Dispose();
    }
}
