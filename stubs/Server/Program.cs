// The game server stand-in: a plain console program on 127.0.0.1 that answers the game's login
// sequence in UMessage frames and keeps what the game saves, per player id, in a JSON file.
//   Server [--port N] [--data FILE]     (default port 19701, file ServerData.json beside the program)
// Messages: 2008 -> 2009 (gate: this server's own address); 2 (visitor login) -> 5 (player data)
// and 216 (map data); 217 (sub 1 tasks, sub 3 one building's furniture) and 220 (coin, diamond)
// are saved. Commands on stdin: send 60 | send 17 | send 18 | send 159 | drop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using USocket.Messages;

/// <summary>
/// What the server keeps for one player. MapId stays 0 ("no server map") until a 217 arrives.
/// </summary>
public class PlayerRecord
{
    public uint Id { get; set; }
    public long Coin { get; set; }
    public uint Diamond { get; set; }
    public byte MapId { get; set; }
    public List<ushort> Tasks { get; set; } = new List<ushort>();
    public Dictionary<byte, Dictionary<ushort, byte>> Buildings { get; set; } = new Dictionary<byte, Dictionary<ushort, byte>>();
}

/// <summary>
/// The data file's content.
/// </summary>
public class ServerData
{
    public uint NextId { get; set; } = 100001;
    public Dictionary<uint, PlayerRecord> Players { get; set; } = new Dictionary<uint, PlayerRecord>();
}

/// <summary>
/// One connected game client.
/// </summary>
public class ClientLink
{
    public TcpClient Socket;
    public NetworkStream Stream;
    public uint PlayerId;

    public void Send(UMessage msg)
    {
        try
        {
            lock (this)
            {
                msg.WriteFrame(Stream);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("send " + msg.MsgType + " failed: " + e.Message);
        }
    }
}

public static class Program
{
    /// <summary>
    /// The map id msg 5 gives a player who has saved no map yet.
    /// </summary>
    private const byte NewPlayerMapId = 1;

    private static readonly object DataLock = new object();
    private static readonly List<ClientLink> Clients = new List<ClientLink>();
    private static ServerData Data;
    private static string DataPath;
    private static int Port;

    public static int Main(string[] args)
    {
        Port = 19701;
        DataPath = Path.Combine(AppContext.BaseDirectory, "ServerData.json");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out Port))
            {
                i++;
            }
            else if (args[i] == "--data" && i + 1 < args.Length)
            {
                DataPath = Path.GetFullPath(args[++i]);
            }
            else
            {
                Console.Error.WriteLine("usage: Server [--port N] [--data FILE]");
                return 2;
            }
        }

        Data = File.Exists(DataPath) ? JsonSerializer.Deserialize<ServerData>(File.ReadAllText(DataPath)) : new ServerData();

        TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Console.WriteLine("listening on 127.0.0.1:" + Port + ", data " + DataPath);

        Thread accept = new Thread(delegate () { AcceptLoop(listener); });
        accept.IsBackground = true;
        accept.Start();

        CommandLoop();
        return 0;
    }

    private static void CommandLoop()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string cmd = line.Trim();
            if (cmd == "send 60" || cmd == "send 17" || cmd == "send 159")
            {
                uint type = uint.Parse(cmd.Substring(5));
                Broadcast(delegate (ClientLink link) { return new UMessage(type); });
            }
            else if (cmd == "send 18")
            {
                Broadcast(delegate (ClientLink link)
                {
                    UMessage msg = new UMessage(18u);
                    msg.Add(link.PlayerId);
                    msg.Add((sbyte)-1);
                    return msg;
                });
            }
            else if (cmd == "drop")
            {
                foreach (ClientLink link in Snapshot())
                {
                    link.Socket.Close();
                }
                Console.WriteLine("dropped all clients");
            }
            else if (cmd.Length > 0)
            {
                Console.WriteLine("commands: send 60 | send 17 | send 18 | send 159 | drop");
            }
        }
        // stdin closed: keep serving until the process is stopped.
        Thread.Sleep(Timeout.Infinite);
    }

    private static List<ClientLink> Snapshot()
    {
        lock (Clients)
        {
            return new List<ClientLink>(Clients);
        }
    }

    private static void Broadcast(Func<ClientLink, UMessage> make)
    {
        List<ClientLink> links = Snapshot();
        foreach (ClientLink link in links)
        {
            link.Send(make(link));
        }
        Console.WriteLine("sent to " + links.Count + " client(s)");
    }

    private static void AcceptLoop(TcpListener listener)
    {
        while (true)
        {
            ClientLink link = new ClientLink();
            link.Socket = listener.AcceptTcpClient();
            link.Socket.NoDelay = true;
            link.Stream = link.Socket.GetStream();
            lock (Clients)
            {
                Clients.Add(link);
            }
            Console.WriteLine("client connected");

            Thread reader = new Thread(delegate () { ClientLoop(link); });
            reader.IsBackground = true;
            reader.Start();
        }
    }

    private static void ClientLoop(ClientLink link)
    {
        try
        {
            UMessage msg;
            while ((msg = UMessage.ReadFrame(link.Stream)) != null)
            {
                try
                {
                    Handle(link, msg);
                }
                catch (Exception e)
                {
                    Console.WriteLine("message " + msg.MsgType + " is malformed: " + e.Message);
                }
            }
        }
        catch (Exception)
        {
            // The link failed or was dropped.
        }
        lock (Clients)
        {
            Clients.Remove(link);
        }
        link.Socket.Close();
        Console.WriteLine("client disconnected");
    }

    private static void Handle(ClientLink link, UMessage msg)
    {
        switch (msg.MsgType)
        {
            case 2008:
                UMessage gate = new UMessage(2009u);
                gate.Add((byte)1);
                gate.Add("127.0.0.1");
                gate.Add(Port);
                link.Send(gate);
                Console.WriteLine("2008 gate request answered");
                break;
            case 2:
                Login(link, msg);
                break;
            case 217:
                SaveMapData(msg);
                break;
            case 220:
                lock (DataLock)
                {
                    PlayerRecord rec = GetRecord(msg.ReadUInt());
                    rec.Coin = msg.ReadLong();
                    rec.Diamond = msg.ReadUInt();
                    SaveData();
                    Console.WriteLine("220 saved player " + rec.Id + ": coin " + rec.Coin + ", diamond " + rec.Diamond);
                }
                break;
            default:
                Console.WriteLine("message " + msg.MsgType + " ignored");
                break;
        }
    }

    private static void Login(ClientLink link, UMessage msg)
    {
        uint askedId = msg.ReadUInt();
        string device = msg.ReadString();
        string version = msg.ReadString();
        byte platform = msg.ReadByte();
        msg.ReadString();
        msg.ReadString();
        msg.ReadString();

        UMessage player = new UMessage(5u);
        UMessage map = new UMessage(216u);
        string sent;
        lock (DataLock)
        {
            PlayerRecord rec;
            if (!Data.Players.TryGetValue(askedId, out rec))
            {
                while (Data.Players.ContainsKey(Data.NextId))
                {
                    Data.NextId++;
                }
                rec = GetRecord(Data.NextId++);
                SaveData();
            }
            link.PlayerId = rec.Id;
            sent = ": coin " + rec.Coin + ", diamond " + rec.Diamond + ", map " + rec.MapId + ", tasks " + string.Join(",", rec.Tasks)
                + ", buildings " + rec.Buildings.Count;

            player.Add("Player" + rec.Id);
            player.Add(rec.Id);
            player.Add((byte)0);
            player.Add(rec.Coin);
            player.Add(rec.Diamond);
            player.Add(0u);
            player.Add(rec.MapId != 0 ? rec.MapId : NewPlayerMapId);
            player.Add(0L);

            map.Add(rec.Id);
            map.Add(rec.MapId);
            if (rec.MapId != 0)
            {
                map.Add((byte)rec.Tasks.Count);
                foreach (ushort task in rec.Tasks)
                {
                    map.Add(task);
                }
                map.Add((byte)rec.Buildings.Count);
                foreach (KeyValuePair<byte, Dictionary<ushort, byte>> cst in rec.Buildings)
                {
                    map.Add(cst.Key);
                    map.Add((byte)cst.Value.Count);
                    foreach (KeyValuePair<ushort, byte> widget in cst.Value)
                    {
                        map.Add(widget.Key);
                        map.Add(widget.Value);
                    }
                }
            }
        }
        Console.WriteLine("2 login (asked id " + askedId + ", device " + device + ", version " + version
            + ", platform " + platform + ") -> player " + link.PlayerId + sent);
        link.Send(player);
        link.Send(map);
    }

    private static void SaveMapData(UMessage msg)
    {
        lock (DataLock)
        {
            PlayerRecord rec = GetRecord(msg.ReadUInt());
            byte mapId = msg.ReadByte();
            byte sub = msg.ReadByte();
            if (sub == 1)
            {
                List<ushort> tasks = new List<ushort>();
                int n = msg.ReadByte();
                for (int i = 0; i < n; i++)
                {
                    tasks.Add(msg.ReadUShort());
                }
                rec.Tasks = tasks;
                Console.WriteLine("217 saved player " + rec.Id + " tasks: " + string.Join(",", tasks));
            }
            else if (sub == 3)
            {
                byte cstId = msg.ReadByte();
                Dictionary<ushort, byte> widgets = new Dictionary<ushort, byte>();
                int n = msg.ReadByte();
                for (int i = 0; i < n; i++)
                {
                    ushort wid = msg.ReadUShort();
                    widgets[wid] = msg.ReadByte();
                }
                rec.Buildings[cstId] = widgets;
                Console.WriteLine("217 saved player " + rec.Id + " building " + cstId + ": " + widgets.Count + " furniture");
            }
            else
            {
                Console.WriteLine("217 sub " + sub + " ignored");
                return;
            }
            rec.MapId = mapId;
            SaveData();
        }
    }

    /// <summary>
    /// The record of a player id, made (coin 5000, diamond 0, no map) if new. Call under DataLock.
    /// </summary>
    private static PlayerRecord GetRecord(uint id)
    {
        PlayerRecord rec;
        if (!Data.Players.TryGetValue(id, out rec))
        {
            rec = new PlayerRecord();
            rec.Id = id;
            rec.Coin = 5000;
            Data.Players[id] = rec;
        }
        return rec;
    }

    private static void SaveData()
    {
        string dir = Path.GetDirectoryName(DataPath);
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }
        File.WriteAllText(DataPath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
    }
}
