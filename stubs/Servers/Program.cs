// Stand-in for the game's remote servers: starts every server part on 127.0.0.1 and runs until it is stopped (Ctrl+C).
using System;
using System.Linq;
using System.Threading;

public static class ServersProgram
{
    public static int Main(string[] args)
    {
        using (Servers servers = Servers.Start(false))
        {
            servers.Log = Console.WriteLine;
            Console.WriteLine("servers on 127.0.0.1: " + string.Join(", ", servers.Ports.Select(p => p.Key + " " + p.Value)));
            Console.WriteLine("content folder: " + servers.ContentFolder);
            Console.WriteLine("GAME_HOST_MAP=" + servers.HostMap);
            Thread.Sleep(Timeout.Infinite);
        }
        return 0;
    }
}
