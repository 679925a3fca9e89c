// Stand-in for the game's multiplayer server: binary newAccount (1) and newPerson (2) and JSON {"cmd":name,"data":[fields]}
// commands, answered in the shape the game's command classes parse from what the clients sent (accounts, persons, locations,
// placed objects, items, stats, crafts; a craft from the game's recipes in its items database). It holds no balance tables
// (shop, sources, craft records, animal data, item parameters): those requests go unanswered and the game keeps its own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using SQLite;

sealed class GameServer
{
    static readonly string[] LocationFields = { "posX", "posY", "posZ", "quaternionX", "quaternionY", "quaternionZ", "quaternionW", "animationId" };

    sealed class Account { public long Id; public string Token, Name, Login, Password, Uid, DeviceId, ExternalId; }

    sealed class Person
    {
        public long Id, AccountId;
        public string Token, Name;
        public Line Line;                 // the connection it was last heard on; null once that closed
        public JsonObject Location, Stats, Craft;
        public DateTime Changed;
        public List<JsonObject> Items = new List<JsonObject>();
    }

    readonly Servers _servers;
    readonly object _gate = new object();
    readonly List<Account> _accounts = new List<Account>();
    readonly List<Person> _persons = new List<Person>();
    readonly List<JsonObject> _objects = new List<JsonObject>();
    long _lastId;

    // The game's items database (its recipe lines, CraftRecord, and item data, ItemDataDB), read for the crafts.
    static readonly string ItemsDb = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "_ItemDataDB");
    sealed class CraftLine { public int itemId { get; set; } public int count { get; set; } }

    public GameServer(Servers servers)
    {
        _servers = servers;
        Line.Serve(servers.Listen("MultiplayerServer"), Answer, Closed);
    }

    long NextId() { return ++_lastId; }

    void Closed(Line line)
    {
        lock (_gate) foreach (Person p in _persons.Where(p => p.Line == line)) p.Line = null;
    }

    void Answer(Line line, byte[] command)
    {
        lock (_gate)
        {
            if (command[0] == '{') { AnswerJson(line, JsonNode.Parse(command).AsObject()); return; }
            var reader = new BinaryReader(new MemoryStream(command, 1, command.Length - 1), Encoding.UTF8);
            var reply = new BinaryWriter(new MemoryStream(), Encoding.UTF8);
            reply.Write(command[0]);
            if (command[0] == 1)
            {
                var a = new Account { Id = NextId(), Token = Guid.NewGuid().ToString("N"), Name = reader.ReadString(), Login = reader.ReadString(), Password = reader.ReadString() };
                reader.ReadString(); reader.ReadString();   // eMail, phone
                a.Uid = reader.ReadString();
                reader.ReadSingle();                        // money
                a.DeviceId = reader.ReadString();
                if (!Whole(reader, "newAccount")) return;
                _accounts.Add(a);
                _servers.Log("game newAccount: account " + a.Id + " '" + a.Name + "' (" + a.Login + ")");
                reply.Write(a.Id); reply.Write(a.Token);
            }
            else if (command[0] == 2)
            {
                var p = new Person { Id = NextId(), Token = Guid.NewGuid().ToString("N"), Name = reader.ReadString(), Line = line };
                byte[] looks = reader.ReadBytes(3);         // gender, skin colour, face
                p.AccountId = reader.ReadInt64();
                if (!Whole(reader, "newPerson")) return;
                _persons.Add(p);
                _servers.Log("game newPerson: person " + p.Id + " '" + p.Name + "' of account " + p.AccountId + " (gender " + looks[0] + ", skin colour " + looks[1] + ", face " + looks[2] + ")");
                reply.Write(p.Id); reply.Write(p.Token);
            }
            else { _servers.Log("game: unknown binary command " + command[0]); return; }
            line.Write(((MemoryStream)reply.BaseStream).ToArray());
        }
    }

    void AnswerJson(Line line, JsonObject command)
    {
        string cmd = (string)command["cmd"];
        JsonObject d = (command["data"] as JsonArray)?.FirstOrDefault() as JsonObject ?? new JsonObject();
        Person me = _persons.FirstOrDefault(p => p.Token != null && p.Token == (string)d["personToken"]);
        if (me != null) me.Line = line;
        else if (d["personToken"] != null) _servers.Log("game " + cmd + ": no person has the token " + d["personToken"]);
        Account account = _accounts.FirstOrDefault(a => a.Token == (string)d["accountToken"])
            ?? _accounts.LastOrDefault(a => a.DeviceId != null && (a.DeviceId == (string)d["accountDeviceId"] || a.DeviceId == (string)d["deviceId"]));
        IEnumerable<JsonNode> data;
        switch (cmd)
        {
            case "changePersonLocation":
                if (me != null) { me.Location = Pick(d, LocationFields); me.Changed = DateTime.Now; }
                _servers.Log("game changePersonLocation: person " + (me == null ? "?" : me.Id + " at (" + d["posX"] + ", " + d["posY"] + ", " + d["posZ"] + ")"));
                data = me == null ? None() : new[] { new JsonObject { ["locationId"] = me.Id } };
                break;
            case "getLocationList":
                data = Locations(p => p != me && p.Line != null, o => true, DateTime.MinValue);
                break;
            case "getLocationByUserId":
            case "getLocationByUserIdAndTime":
                DateTime from;
                data = Locations(p => p.Id == L(d["userId"]), o => L(o["ownerId"]) == L(d["userId"]), DateTime.TryParse((string)d["fromDate"], out from) ? from : DateTime.MinValue);
                break;
            case "changeLocation":
                long id = L(d["objectId"]) > 0 ? L(d["objectId"]) : NextId();
                _objects.RemoveAll(o => L(o["objectId"]) == id);
                JsonObject placed = Pick(d, LocationFields.Concat(new[] { "objectType", "nativeLocationId" }));
                placed["objectId"] = id; placed["ownerId"] = me?.Id; placed["changed"] = DateTime.Now;
                _objects.Add(placed);
                data = new[] { new JsonObject { ["objectId"] = id } };
                break;
            case "deleteLocation":
            case "changeHp":
            case "doHit":
                if (cmd == "deleteLocation") _objects.RemoveAll(o => L(o["objectId"]) == L(d["objectId"]));
                data = new[] { new JsonObject { ["objectId"] = L(d["objectId"]) } };
                break;
            case "changeAccount":
                if (account == null) _accounts.Add(account = new Account { Id = NextId(), DeviceId = (string)d["deviceId"] });
                account.Name = (string)d["accountName"]; account.ExternalId = (string)d["externalId"];
                data = new[] { new JsonObject { ["accountId"] = account.Id } };
                break;
            case "changeAccountBan":
            case "changeAccountInfo":
                if (account != null && cmd == "changeAccountInfo") account.Password = (string)d["accountPassword"];
                data = account == null ? None() : new[] { new JsonObject { ["accountId"] = account.Id } };
                break;
            case "getAccount":
                data = account == null ? None() : new[] { AccountInfo(account) };
                break;
            case "getAccountAdm":
                data = _accounts.Where(a => Matches(d["accountName"], a.Name) && Matches(d["accountUid"], a.Uid) && Matches(d["accountDeviceId"], a.DeviceId)).Select(AccountInfo);
                break;
            case "getAccountToken":
                account = (string)d["accountLogin"] != null ? _accounts.FirstOrDefault(a => a.Login == (string)d["accountLogin"] && a.Password == (string)d["accountPassword"]) : account;
                data = account == null ? None() : new[] { new JsonObject { ["accountId"] = account.Id, ["accountToken"] = account.Token } };
                break;
            case "getPerson":
                data = _persons.Where(p => L(d["personId"]) > 0 ? p.Id == L(d["personId"]) : p == me).Select(PersonInfo);
                break;
            case "getPersonByAccountId":
            case "getPersonAdm":
                data = _persons.Where(p => p.AccountId.ToString() == (string)d["accountId"]).Select(PersonInfo);
                break;
            case "getPersonByExternalId":
                data = _persons.Where(p => _accounts.Any(a => a.Id == p.AccountId && (a.ExternalId ?? a.Uid) == (string)d["externalId"])).Select(PersonInfo);
                break;
            case "getPersonToken":
                data = _persons.Where(p => p.Name == (string)d["personName"] && _accounts.Any(a => a.Id == p.AccountId && a.DeviceId == (string)d["personDeviceId"]))
                    .Select(p => new JsonObject { ["personId"] = p.Id, ["personToken"] = p.Token });
                break;
            case "changePersonInfo":
                if (me != null && !string.IsNullOrEmpty((string)d["personName"])) me.Name = (string)d["personName"];
                data = me == null ? None() : new[] { new JsonObject { ["personId"] = me.Id } };
                break;
            case "changePerson":
                Person changed = _persons.FirstOrDefault(p => p.Id == L(d["userId"]));
                if (changed != null) changed.Name = (string)d["userName"];
                data = changed == null ? None() : new[] { PersonInfo(changed) };
                break;
            case "changeItemData":
            case "changeItemsData":
                JsonObject[] sent = cmd == "changeItemData" ? new[] { Pick(d, new[] { "count", "durability", "placeId", "slot", "itemId", "chestId", "chestExtId" }) }
                    : (d["itemDataList"] as JsonArray ?? new JsonArray()).Select(i => i.DeepClone().AsObject()).ToArray();
                foreach (JsonObject item in sent) item["itemDataId"] = NextId();
                if (me != null) { if (cmd == "changeItemsData") me.Items.Clear(); me.Items.AddRange(sent); }
                data = sent.Select(i => new JsonObject { ["itemDataId"] = i["itemDataId"].DeepClone() });
                break;
            case "getItemData":
                data = Items(me).Where(i => L(i["itemDataId"]) == L(d["itemId"]) || L(i["itemId"]) == L(d["itemId"]));
                break;
            case "deleteItemData":
                Items(me).RemoveAll(i => L(i["itemDataId"]) == L(d["itemDataId"]));
                data = new[] { new JsonObject { ["itemDataId"] = L(d["itemDataId"]) } };
                break;
            case "moveItemData":
                JsonObject moved = Items(me).FirstOrDefault(i => L(i["itemId"]) == L(d["itemId"]) && L(i["placeId"]) == L(d["fromPlaceId"]) && L(i["count"]) >= L(d["count"]));
                if (moved != null)
                {
                    moved["count"] = L(moved["count"]) - L(d["count"]);
                    Items(me).Add(moved = new JsonObject { ["itemDataId"] = NextId(), ["itemId"] = L(d["itemId"]), ["count"] = L(d["count"]), ["placeId"] = L(d["toPlaceId"]), ["chestExtId"] = L(d["chestExtId"]) });
                }
                data = moved == null ? None() : new[] { moved.DeepClone() };
                break;
            case "changeStats":
            case "getStats":
                if (me != null && cmd == "changeStats") me.Stats = Pick(d, new[] { "health", "warm", "water", "eat", "experience" });
                data = me?.Stats == null ? None() : new[] { me.Stats.DeepClone() };
                break;
            case "doCraft":
                data = me == null ? None() : Craft(me, L(d["craftId"]), L(d["multiplier"]));
                break;
            case "lastCraft":
            case "breakCraft":
            case "finishCraft":
                data = cmd == "breakCraft" || me?.Craft == null ? None() : new[] { me.Craft.DeepClone() };
                if (cmd != "lastCraft" && me?.Craft != null)
                {
                    JsonObject craft = me.Craft;
                    me.Craft = null;
                    if (cmd == "finishCraft")
                    {
                        line.Write(Reply(cmd, data));
                        var item = new JsonObject { ["itemDataId"] = craft["itemDataId"].DeepClone(), ["itemId"] = craft["craftId"].DeepClone(), ["count"] = craft["multiplier"].DeepClone(), ["placeId"] = 1 };
                        me.Items.Add(item);
                        cmd = "endCraft"; data = new[] { item.DeepClone() };
                    }
                }
                break;
            case "verifyWorkbenches":
                data = new[] { Pick(d, new[] { "enableWorkbenches" }) };
                break;
            case "verifyCraftIngridients":
                data = new[] { Pick(d, new[] { "craftId", "multiplier", "enableWorkbenches" }) };
                break;
            case "dropAllAccounts":
            case "deleteAll":
                _accounts.Clear(); _persons.Clear(); _objects.Clear();
                data = None();
                break;
            default:
                _servers.Log("game " + cmd + ": no such table here, not answered");
                return;
        }
        line.Write(Reply(cmd, data));
    }

    // A craft by its recipe: the ingredients (times the multiplier) taken from the person's items, the item's craft time. With
    // too few of them none starts (the reply holds no craft); a new craft is answered with item record 0, so the client applies
    // the changed items (lastCraft answers the craft going on with its record).
    IEnumerable<JsonNode> Craft(Person me, long craftId, long multiplier)
    {
        List<CraftLine> recipe;
        double time;
        using (var db = new SQLiteConnection(ItemsDb, SQLiteOpenFlags.ReadOnly))
        {
            recipe = db.Query<CraftLine>("select itemId, count from CraftRecord where craftItemId = ?", craftId);
            time = db.ExecuteScalar<double>("select craftTime from ItemDataDB where id = ?", craftId);
        }
        Func<CraftLine, JsonObject> held = line => me.Items.FirstOrDefault(i => L(i["itemId"]) == line.itemId && L(i["count"]) >= line.count * multiplier);
        if (recipe.Count == 0 || recipe.Any(line => held(line) == null))
        {
            _servers.Log("game doCraft: person " + me.Id + " has too few ingredients for item " + craftId + ", refused");
            return None();
        }
        var changed = new JsonArray();
        foreach (CraftLine line in recipe)
        {
            JsonObject item = held(line);
            item["count"] = L(item["count"]) - line.count * multiplier;
            changed.Add(item.DeepClone());
        }
        _servers.Log("game doCraft: person " + me.Id + " crafts item " + craftId + " x" + multiplier + " in " + time + " s, ingredients taken: " + changed.ToJsonString());
        me.Craft = new JsonObject { ["itemDataId"] = NextId(), ["craftId"] = craftId, ["multiplier"] = multiplier, ["craftTime"] = (int)time, ["currentCraftTime"] = 0, ["items"] = changed };
        JsonObject started = (JsonObject)me.Craft.DeepClone();
        started["itemDataId"] = 0;
        return new[] { started };
    }

    // A binary command is its fields and no more: one with bytes past them is not answered.
    bool Whole(BinaryReader reader, string cmd)
    {
        if (reader.BaseStream.Position == reader.BaseStream.Length) return true;
        _servers.Log("game " + cmd + ": " + (reader.BaseStream.Length - reader.BaseStream.Position) + " bytes past its fields, not answered");
        return false;
    }

    // The location list entries: the persons chosen (type 5, another player) and the placed objects chosen, changed since `from`.
    IEnumerable<JsonNode> Locations(Func<Person, bool> chosen, Func<JsonObject, bool> objects, DateTime from)
    {
        var list = new List<JsonNode>();
        foreach (Person p in _persons.Where(p => p.Location != null && p.Changed >= from && chosen(p)))
        {
            JsonObject item = (JsonObject)p.Location.DeepClone();
            item["objectId"] = p.Id; item["objectType"] = 5;
            list.Add(item);
        }
        foreach (JsonObject o in _objects.Where(o => (DateTime)o["changed"] >= from && objects(o)))
            list.Add(Pick(o, LocationFields.Concat(new[] { "objectId", "objectType" })));
        return list;
    }

    // A number of a command or a record, whatever type it was read or stored as (0 when absent).
    static long L(JsonNode n) { return n == null ? 0 : (long)double.Parse(n.ToJsonString(), CultureInfo.InvariantCulture); }

    static List<JsonObject> Items(Person p) { return p == null ? new List<JsonObject>() : p.Items; }

    static JsonObject AccountInfo(Account a) { return new JsonObject { ["accountId"] = a.Id, ["accountName"] = a.Name, ["accountUid"] = a.Uid }; }

    static JsonObject PersonInfo(Person p) { return new JsonObject { ["personId"] = p.Id, ["accountId"] = p.AccountId, ["personName"] = p.Name }; }

    static bool Matches(JsonNode filter, string value) { return string.IsNullOrEmpty((string)filter) || (string)filter == value; }

    static IEnumerable<JsonNode> None() { return new JsonNode[0]; }

    static JsonObject Pick(JsonObject from, IEnumerable<string> fields)
    {
        var o = new JsonObject();
        foreach (string f in fields) if (from[f] != null) o[f] = from[f].DeepClone();
        return o;
    }

    static byte[] Reply(string cmd, IEnumerable<JsonNode> data)
    {
        return Encoding.UTF8.GetBytes(new JsonObject { ["cmd"] = cmd, ["data"] = new JsonArray(data.ToArray()) }.ToJsonString());
    }
}

// One client connection of a TCP server part, in the game's framing: each command a line of Base64 of AES-CBC/PKCS7 with the
// game's key constants.
sealed class Line
{
    static readonly byte[] Key = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_"), Iv = Encoding.UTF8.GetBytes("IV_PLACEHOLDER__");
    readonly TcpClient _client;

    Line(TcpClient client) { _client = client; _client.NoDelay = true; }

    // Accepts clients until the listener is stopped, then closes their connections (each client reads the end of its stream).
    public static void Serve(TcpListener listener, Action<Line, byte[]> answer, Action<Line> closed)
    {
        var lines = new List<Line>();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { break; }
                var line = new Line(client);
                lock (lines) lines.Add(line);
                _ = Task.Factory.StartNew(() => line.Read(answer, closed), TaskCreationOptions.LongRunning);   // blocks for the connection's life
            }
            lock (lines) foreach (Line line in lines) line.Close();
        });
    }

    void Read(Action<Line, byte[]> answer, Action<Line> closed)
    {
        try
        {
            var reader = new StreamReader(_client.GetStream(), Encoding.ASCII);
            for (string text = reader.ReadLine(); text != null; text = reader.ReadLine())
            {
                byte[] command;
                using (Aes aes = Aes.Create()) { aes.Key = Key; command = aes.DecryptCbc(Convert.FromBase64String(text), Iv); }
                if (command.Length > 0) answer(this, command);
            }
        }
        catch (Exception) { }   // the client went, or sent what is not a command: the connection ends
        closed(this);
        Close();
    }

    public void Write(byte[] reply)
    {
        byte[] line;
        using (Aes aes = Aes.Create()) { aes.Key = Key; line = Encoding.ASCII.GetBytes(Convert.ToBase64String(aes.EncryptCbc(reply, Iv)) + "\n"); }
        try { lock (this) _client.GetStream().Write(line, 0, line.Length); }
        catch (Exception) { }
    }

    void Close()
    {
        try { _client.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
        _client.Close();
    }
}
