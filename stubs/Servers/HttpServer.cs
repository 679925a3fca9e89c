// Stand-in for the game's HTTP servers: the server config (/EvolveConfigs) and the content server's files, `/?file=<path>`
// or a plain path, read from the content folder (content config, data files, manifest and bundles, banner configs and images).
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

sealed class HttpServer
{
    readonly Servers _servers;

    public HttpServer(Servers servers)
    {
        _servers = servers;
        servers.Accept("Bundles", Serve);
    }

    // One request a connection: the request line and headers (a GET has no body), then the answer and close.
    void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string request = reader.ReadLine() ?? "";
            for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine()) { }
            string[] words = request.Split(' ');
            byte[] body = words.Length > 1 ? Answer(words[1]) : null;
            string status = body != null ? "200 OK" : "404 Not Found";
            _servers.Log("http " + request + " -> " + status);
            body = body ?? Encoding.ASCII.GetBytes("not found");
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length
                + "\r\nContent-Type: application/octet-stream\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }

    byte[] Answer(string target)
    {
        int q = target.IndexOf('?');
        string path = q < 0 ? target : target.Substring(0, q);
        if (path == "/EvolveConfigs") return Encoding.UTF8.GetBytes(_servers.Config());
        string file = (q < 0 ? new string[0] : target.Substring(q + 1).Split('&')).Where(p => p.StartsWith("file="))
            .Select(p => Uri.UnescapeDataString(p.Substring(5))).FirstOrDefault() ?? Uri.UnescapeDataString(path.TrimStart('/'));
        string full = Path.GetFullPath(Path.Combine(_servers.ContentFolder, file));
        bool inside = full.StartsWith(_servers.ContentFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        return inside && File.Exists(full) ? File.ReadAllBytes(full) : null;
    }
}
