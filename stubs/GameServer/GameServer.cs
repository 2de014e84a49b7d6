// Stand-in for the game's servers: HTTP json.php ("ul", "up", "rf"), the /game_cdn/ path and the SmartFox battle server, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml.Linq;

namespace GameServerStub
{
    public class ServerOptions
    {
        public int HttpPort = 8881, BattlePort = 9933;   // 0: a free port
        public float Duration = 180;                     // battle length, seconds
        public int Respawn = 5;                          // seconds from death to rebirth
        public int Model = 3;                            // team size when the login's model is not 1..9
        public float Wait = 2;                           // seconds a room takes more players before robots fill it
        public int Damage = 25;                          // life (of 100) lost per hit
        public float[] Spawn = { 9, 15, 25, 15 };         // red x,z then blue x,z (open cells of map_001)
        public string Zone = "Moba";
        public TextWriter Log = Console.Out;

        public const string Usage = "options: --http-port N --battle-port N --duration SEC --respawn SEC --model N --wait SEC --damage N --spawn RX,RZ,BX,BZ --zone NAME";

        public static ServerOptions Parse(string[] args)
        {
            var o = new ServerOptions();
            for (int i = 0; i < args.Length; i += 2)
            {
                if (i + 1 == args.Length) Fail(args[i]);
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--http-port": o.HttpPort = int.Parse(v); break;
                    case "--battle-port": o.BattlePort = int.Parse(v); break;
                    case "--duration": o.Duration = float.Parse(v, CultureInfo.InvariantCulture); break;
                    case "--respawn": o.Respawn = int.Parse(v); break;
                    case "--model": o.Model = int.Parse(v); break;
                    case "--wait": o.Wait = float.Parse(v, CultureInfo.InvariantCulture); break;
                    case "--damage": o.Damage = int.Parse(v); break;
                    case "--spawn": o.Spawn = Array.ConvertAll(v.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture)); break;
                    case "--zone": o.Zone = v; break;
                    default: Fail(args[i]); break;
                }
            }
            return o;
        }

        static void Fail(string arg) { throw new ArgumentException("unknown or incomplete option " + arg + "; " + Usage); }
    }

    /// <summary>
    /// Start() binds both listeners (port 0 picks a free one; HttpPort/BattlePort then give the
    /// real ports); Stop() closes them and every connection.
    /// </summary>
    public partial class GameServer : IDisposable
    {
        readonly object mGate = new object();
        readonly Dictionary<string, int> mDevices = new Dictionary<string, int>();
        readonly Dictionary<int, int> mPoints = new Dictionary<int, int>();
        int mNextUid = 10000;
        TcpListener mHttp, mBattle;
        volatile bool mRunning;

        public GameServer(ServerOptions options = null) { Options = options ?? new ServerOptions(); }

        public ServerOptions Options { get; private set; }
        public int HttpPort { get; private set; }
        public int BattlePort { get; private set; }
        public string Endpoint { get { return "http://127.0.0.1:" + HttpPort + "/www/json.php"; } }
        public string CdnUrl { get { return "http://127.0.0.1:" + HttpPort + "/game_cdn/"; } }

        public void Start()
        {
            mHttp = new TcpListener(IPAddress.Loopback, Options.HttpPort);
            mBattle = new TcpListener(IPAddress.Loopback, Options.BattlePort);
            mHttp.Start();
            mBattle.Start();
            HttpPort = ((IPEndPoint)mHttp.LocalEndpoint).Port;
            BattlePort = ((IPEndPoint)mBattle.LocalEndpoint).Port;
            mRunning = true;
            Accept(mHttp, ServeHttp);
            Accept(mBattle, ServeBattle);
            Spawn(Tick);
        }

        public void Stop()
        {
            if (!mRunning) return;
            mRunning = false;
            mHttp.Stop();
            mBattle.Stop();
            lock (mGate) foreach (var s in mSessions.ToArray()) s.Tcp.Close();
        }

        public void Dispose() { Stop(); }

        static void Spawn(ThreadStart run) { new Thread(run) { IsBackground = true }.Start(); }

        void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            Spawn(() =>
            {
                try { while (mRunning) { var c = listener.AcceptTcpClient(); Spawn(() => serve(c)); } }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            });
        }

        void ServeHttp(TcpClient client)
        {
            using (client)
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string[] line = (reader.ReadLine() ?? "").Split(' ');
                    if (line.Length < 2) return;
                    int length = 0;
                    for (string h; !string.IsNullOrEmpty(h = reader.ReadLine()); )
                        if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(h.Substring(15).Trim());
                    char[] form = new char[length];
                    reader.ReadBlock(form, 0, length);
                    int q = line[1].IndexOf('?');
                    string path = q < 0 ? line[1] : line[1].Substring(0, q);
                    string status = "200 OK", text = "";
                    if (path == "/www/json.php") text = Command((q < 0 ? "" : line[1].Substring(q + 1)) + "&" + new string(form)).ToJsonString();
                    else if (!path.StartsWith("/game_cdn/")) status = "404 Not Found";
                    byte[] body = Encoding.UTF8.GetBytes(text);
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: "
                        + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
                catch (IOException) { }
        }

        /// <summary>The command object is the first element of the JSON array in _cs.</summary>
        JsonObject Command(string query)
        {
            var args = new Dictionary<string, string>();
            foreach (var pair in query.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) args[pair.Substring(0, eq)] = WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            JsonNode cmd;
            string cs;
            try { cmd = args.TryGetValue("_cs", out cs) ? JsonNode.Parse(cs)[0] : null; }
            catch (JsonException ex) { return Error("bad _cs: " + ex.Message); }
            string name = cmd == null ? null : cmd["cmd"]?.ToString();
            int uid;
            lock (mGate)
                switch (name)
                {
                    case "ul":
                        string device = cmd["deviceId"]?.ToString();
                        if (string.IsNullOrEmpty(device)) return Error("no deviceId");
                        if (!mDevices.TryGetValue(device, out uid))
                        {
                            mDevices[device] = uid = ++mNextUid;
                            mPoints[uid] = 0;
                            Options.Log.WriteLine("http: device {0} is uid {1}", device, uid);
                        }
                        return new JsonObject { ["uid"] = uid.ToString(), ["points"] = mPoints[uid].ToString() };
                    case "up":
                        if (!KnownUid(cmd, out uid)) return Error("unknown uid");
                        return new JsonObject { ["points"] = mPoints[uid].ToString() };
                    case "rf":
                        if (!KnownUid(cmd, out uid)) return Error("unknown uid");
                        var at = (IPEndPoint)mBattle.LocalEndpoint;
                        return new JsonObject { ["serverInfo"] = new JsonObject {
                            ["domain"] = Dns.GetHostName(), ["ip"] = at.Address.ToString(), ["port"] = at.Port, ["zone"] = Options.Zone } };
                    default:
                        return Error("unknown cmd " + name);
                }
        }

        static Dictionary<int, int> sTricks;
        /// <summary>Each role's trick skill, from the game's data/Config/Xml/role.xml (looked for up from the working folder, then the program's).</summary>
        static Dictionary<int, int> Tricks
        {
            get
            {
                if (sTricks != null) return sTricks;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        string file = Path.Combine(d.FullName, "data", "Config", "Xml", "role.xml");
                        if (File.Exists(file))
                            return sTricks = XDocument.Load(file).Root.Elements("role").ToDictionary(e => (int)e.Attribute("id"), e => (int)e.Attribute("trick"));
                    }
                throw new FileNotFoundException("data/Config/Xml/role.xml not found");
            }
        }

        bool KnownUid(JsonNode cmd, out int uid) { return int.TryParse(cmd["uid"]?.ToString(), out uid) && mPoints.ContainsKey(uid); }

        static JsonObject Error(string message) { return new JsonObject { ["error"] = message }; }
    }
}
