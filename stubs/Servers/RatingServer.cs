// Stand-in for the game's rating server: JSON saveRating and getRating commands in the game server's framing; it keeps the
// ratings it was sent, one row per user, and answers in binary: [101][1 saved], [102][int32 count] then per row userName,
// country (length-prefixed UTF-8) and the value of the type asked (1 vip, 2 survival, 3 hunters, 4 resource), highest first.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

sealed class RatingServer
{
    static readonly string[] Types = { null, "vip", "survival", "hunters", "resource" };

    readonly Servers _servers;
    readonly Dictionary<string, JsonObject> _rows = new Dictionary<string, JsonObject>();

    public RatingServer(Servers servers)
    {
        _servers = servers;
        Line.Serve(servers.Listen("Ratings"), Answer, line => { });
    }

    void Answer(Line line, byte[] command)
    {
        JsonObject c = JsonNode.Parse(command).AsObject();
        JsonObject d = (c["data"] as JsonArray)?.FirstOrDefault() as JsonObject ?? new JsonObject();
        var reply = new BinaryWriter(new MemoryStream(), Encoding.UTF8);
        lock (_rows)
        {
            if ((string)c["cmd"] == "saveRating")
            {
                _rows[(string)d["userId"] ?? ""] = d;
                _servers.Log("rating saveRating: " + d["userName"] + " (" + d["country"] + ") vip " + d["vip"] + ", survival " + d["survival"] + ", hunters " + d["hunters"] + ", resource " + d["resource"]);
                reply.Write((byte)101); reply.Write((byte)1);
            }
            else if ((string)c["cmd"] == "getRating")
            {
                int type = (int)d["ratingType"];
                string field = type > 0 && type < Types.Length ? Types[type] : null;
                List<JsonObject> rows = field == null ? new List<JsonObject>() : _rows.Values.OrderByDescending(r => (int?)r[field] ?? 0).ToList();
                _servers.Log("rating getRating " + type + ": " + rows.Count + " rows");
                reply.Write((byte)102); reply.Write(rows.Count);
                foreach (JsonObject r in rows) { reply.Write((string)r["userName"] ?? ""); reply.Write((string)r["country"] ?? ""); reply.Write((int?)r[field] ?? 0); }
            }
            else { _servers.Log("rating " + c["cmd"] + ": unknown, not answered"); return; }
        }
        line.Write(((MemoryStream)reply.BaseStream).ToArray());
    }
}
