// Stand-in for the game's SmartFox battle server: rooms, users with their variables, robots and the battle messages, spoken in the Sfs2X stand-in's framing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities.Data;

namespace GameServerStub
{
    public partial class GameServer
    {
        enum Phase { Filling, Loading, Running, Over, Done }

        class Session { public TcpClient Tcp; public Stream Stream; public Player Player; public Room Room; public bool Joined; }

        class Player
        {
            public int Id, Uid, Slot, OwnerId;
            public string Name;
            public Session Client;    // null for a robot
            public SFSObject Vars = new SFSObject();
            public bool Loaded, Reported;
            public int Faction { get { return Vars.GetInt("Faction"); } }
        }

        class Room
        {
            public int Id, Model, Skin = 1, Reports;
            public string Name;
            public bool Debug;
            public Phase Phase;
            public double FillAt = double.MaxValue;
            public float Red, Blue;
            public readonly List<Player> Players = new List<Player>();
            public IEnumerable<Player> Humans { get { return Players.Where(p => p.Client != null && p.Client.Joined); } }
            public IEnumerable<Player> Visible { get { return Players.Where(p => p.Client == null || p.Client.Joined); } }
        }

        const int MaxLife = 100;
        readonly List<Session> mSessions = new List<Session>();
        readonly List<Room> mRooms = new List<Room>();
        readonly List<KeyValuePair<double, Action>> mTimers = new List<KeyValuePair<double, Action>>();
        readonly Stopwatch mClock = Stopwatch.StartNew();
        int mNextId, mNextRoom;

        double Now { get { return mClock.Elapsed.TotalSeconds; } }
        static long Ms { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }
        void After(double seconds, Action act) { mTimers.Add(new KeyValuePair<double, Action>(Now + seconds, act)); }

        void Tick()
        {
            while (mRunning)
            {
                Thread.Sleep(20);
                lock (mGate)
                {
                    foreach (var r in mRooms.ToArray())
                        if (r.Phase == Phase.Filling && Now >= r.FillAt) FillRobots(r);
                    var due = mTimers.Where(t => t.Key <= Now).ToList();
                    mTimers.RemoveAll(due.Contains);
                    foreach (var t in due) t.Value();
                }
            }
        }

        void ServeBattle(TcpClient client)
        {
            client.NoDelay = true;
            var s = new Session { Tcp = client, Stream = client.GetStream() };
            lock (mGate) mSessions.Add(s);
            try
            {
                for (SFSObject m; (m = Wire.Read(s.Stream)) != null; )
                    lock (mGate)
                        try { Handle(s, m); }
                        catch (Exception ex) when (!(ex is IOException))
                        {
                            Options.Log.WriteLine("battle: cannot serve {0}: {1}", m.GetUtfString("c"), ex.Message);
                            Send(s, Ext("s2c_error", Obj("ErrorCode", ex.Message, "Reqiestid", "")));
                        }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            lock (mGate) { Leave(s); mSessions.Remove(s); }
            client.Close();
        }

        // ---- wire helpers ----

        static void Put(SFSObject o, string key, object v)
        {
            switch (v)
            {
                case int i: o.PutInt(key, i); break;
                case long l: o.PutLong(key, l); break;
                case float f: o.PutFloat(key, f); break;
                case double d: o.PutDouble(key, d); break;
                case string s: o.PutUtfString(key, s); break;
                case ISFSArray a: o.PutSFSArray(key, a); break;
                default: o.PutSFSObject(key, (ISFSObject)v); break;
            }
        }

        static SFSObject Obj(params object[] kv)
        {
            var o = new SFSObject();
            for (int i = 0; i < kv.Length; i += 2) Put(o, (string)kv[i], kv[i + 1]);
            return o;
        }

        static SFSObject Ext(string cmd, ISFSObject data) { return Obj("c", "ext", "cmd", cmd, "p", Obj("data", data)); }
        static SFSObject UserObj(Player p, SFSObject vars) { return Obj("id", p.Id, "n", p.Name, "v", vars); }

        static SFSObject Prox(IEnumerable<Player> added, IEnumerable<Player> removed)
        {
            SFSArray au = new SFSArray(), ru = new SFSArray();
            foreach (var p in added) au.AddSFSObject(UserObj(p, p.Vars));
            foreach (var p in removed) ru.AddInt(p.Id);
            return Obj("c", "prox", "au", au, "ru", ru, "ai", new SFSArray(), "ri", new SFSArray());
        }

        static void Send(Session s, SFSObject m)
        {
            try { Wire.Write(s.Stream, m); }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        static void Broadcast(Room r, SFSObject m, Session except = null)
        {
            foreach (var p in r.Humans.ToList()) if (p.Client != except) Send(p.Client, m);
        }

        /// <summary>Changes some user variables and tells every user of the room.</summary>
        static void SetVars(Room r, Player p, params object[] kv)
        {
            var changed = Obj(kv);
            for (int i = 0; i < kv.Length; i += 2) Put(p.Vars, (string)kv[i], kv[i + 1]);
            Broadcast(r, Obj("c", "uvars", "u", UserObj(p, changed)));
        }

        // ---- rooms and users ----

        Player AddPlayer(Room r, string name, int role, int ownerId)
        {
            int red = r.Players.Count(p => p.Faction == 1), blue = r.Players.Count(p => p.Faction == 2);
            int faction = red <= blue ? 1 : 2;
            var p0 = new Player { Id = ++mNextId, OwnerId = ownerId, Slot = faction == 1 ? red : blue };
            p0.Name = name ?? "Robot" + p0.Id;
            float x, z, fx, fz;
            SpawnPoint(r, faction, p0.Slot, out x, out z, out fx, out fz);
            double now = Ms;
            foreach (var kv in new Dictionary<string, object> {
                { "Id", p0.Id }, { "Avatar", role }, { "Power", 0 }, { "Life", MaxLife }, { "Weapon", role }, { "Display", role },
                { "Faction", faction }, { "State", 0 }, { "Score", 0 }, { "FactionFactor", 0 }, { "Parentid", ownerId }, { "Lifeframe", 0 },
                { "X", (double)x }, { "Z", (double)z }, { "Speed", 0.0 }, { "Fwdmovex", 0.0 }, { "Fwdmovez", 0.0 },
                { "Fwdfacex", (double)fx }, { "Fwdfacez", (double)fz }, { "Createtime", now }, { "Updatetime", now },
                { "Behittime", 0.0 }, { "AuUpLifeT", 0.0 }, { "AuUpPowerT", 0.0 }, { "LastRebirth", 0.0 } })
                Put(p0.Vars, kv.Key, kv.Value);
            r.Players.Add(p0);
            return p0;
        }

        /// <summary>Each side stands in a row across its base and faces the other base.</summary>
        void SpawnPoint(Room r, int faction, int slot, out float x, out float z, out float fx, out float fz)
        {
            var s = Options.Spawn;
            int me = faction == 1 ? 0 : 2, other = 2 - me;
            float dx = s[other] - s[me], dz = s[other + 1] - s[me + 1], len = (float)Math.Sqrt(dx * dx + dz * dz);
            fx = len > 0 ? dx / len : 0;
            fz = len > 0 ? dz / len : 1;
            float offset = (slot - (r.Model - 1) / 2f) * 2;
            x = s[me] - fz * offset;
            z = s[me + 1] + fx * offset;
        }

        void FillRobots(Room r)
        {
            var owners = r.Humans.ToList();
            if (owners.Count == 0) return;
            var robots = new List<Player>();
            for (int i = 0; r.Players.Count < r.Model * 2; i++)
                robots.Add(AddPlayer(r, null, i % 2 + 1, owners[i % owners.Count].Id));
            Broadcast(r, Prox(robots, new Player[0]));
            r.Phase = Phase.Loading;
            Options.Log.WriteLine("battle: {0} filled with {1} robots", r.Name, robots.Count);
        }

        void Leave(Session s)
        {
            var r = s.Room;
            if (r == null) return;
            var gone = r.Players.Where(p => p == s.Player || p.Client == null && p.OwnerId == s.Player.Id).ToList();
            r.Players.RemoveAll(gone.Contains);
            s.Room = null;
            s.Player = null;
            s.Joined = false;
            Broadcast(r, Prox(new Player[0], gone));
            if (!r.Players.Any(p => p.Client != null))
            {
                r.Phase = Phase.Done;
                mRooms.Remove(r);
            }
            else if (r.Phase == Phase.Loading && r.Players.All(p => p.Loaded)) Start(r);
        }

        void Start(Room r)
        {
            r.Phase = Phase.Running;
            int ms = (int)(Options.Duration * 1000);
            Broadcast(r, Ext("s2c_BattleStart", Obj("T", Ms, "Duration", ms)));
            After(Options.Duration, () => Over(r));
            Options.Log.WriteLine("battle: {0} started for {1} s", r.Name, Options.Duration);
        }

        void Over(Room r)
        {
            if (r.Phase != Phase.Running) return;
            r.Phase = Phase.Over;
            Broadcast(r, Ext("s2c_BattleOver", Obj("T", Ms)));
            After(5, () => Result(r));
        }

        /// <summary>Red and Blue are the reports' mean percentages, in hundredths of a percent.</summary>
        void Result(Room r)
        {
            if (r.Phase == Phase.Done) return;
            r.Phase = Phase.Done;
            int red = r.Reports > 0 ? (int)Math.Round(r.Red / r.Reports * 100) : 0;
            int blue = r.Reports > 0 ? (int)Math.Round(r.Blue / r.Reports * 100) : 0;
            Broadcast(r, Ext("s2c_BattleResult", Obj("Red", red, "Blue", blue)));
            foreach (var p in r.Humans)
                if (mPoints.ContainsKey(p.Uid)) mPoints[p.Uid] += p.Vars.GetInt("Score");
            Options.Log.WriteLine("battle: {0} result red {1} blue {2}", r.Name, red, blue);
        }

        void Rebirth(Room r, Player p)
        {
            if (r.Phase == Phase.Done || !r.Players.Contains(p)) return;
            float x, z, fx, fz;
            SpawnPoint(r, p.Faction, p.Slot, out x, out z, out fx, out fz);
            SetVars(r, p, "Life", MaxLife, "Lifeframe", p.Vars.GetInt("Lifeframe") + 1, "State", 0, "X", (double)x, "Z", (double)z,
                "Fwdfacex", (double)fx, "Fwdfacez", (double)fz, "LastRebirth", (double)Ms);
            Broadcast(r, Ext("s2c_PlayerRebirth", Obj("Playerid", p.Id, "X", x, "Z", z, "Fwdfacex", fx, "Fwdfacez", fz)));
        }

        // ---- requests ----

        void Handle(Session s, SFSObject m)
        {
            var r = s.Room;
            switch (m.GetUtfString("c"))
            {
                case "ping":
                    Send(s, Obj("c", "pong", "t", m.GetLong("t")));
                    break;
                case "login":
                    {
                        string why = s.Player != null ? "already logged in" : m.GetUtfString("z") != Options.Zone ? "unknown zone " + m.GetUtfString("z") : null;
                        if (why != null) { Send(s, Obj("c", "loginerr", "m", why)); break; }
                        var d = m.GetSFSObject("d");
                        int model = d.GetInt("model");
                        bool debug = model >= 10;
                        int team = model >= 1 && model <= 9 ? model : Options.Model;
                        r = mRooms.FirstOrDefault(x => !debug && !x.Debug && x.Phase == Phase.Filling && x.Model == team && x.Players.Count < team * 2);
                        if (r == null)
                        {
                            r = new Room { Id = ++mNextRoom, Model = team, Debug = debug };
                            r.Name = "room_" + r.Id;
                            mRooms.Add(r);
                        }
                        s.Room = r;
                        s.Player = AddPlayer(r, m.GetUtfString("u"), d.GetInt("role"), 0);
                        s.Player.Client = s;
                        s.Player.Uid = d.GetInt("gameuid");
                        Send(s, Obj("c", "login", "u", UserObj(s.Player, s.Player.Vars), "d", Obj("room_id", r.Name, "displayFaction", r.Skin)));
                        Options.Log.WriteLine("battle: {0} logged in, {1} (model {2})", s.Player.Name, r.Name, model);
                    }
                    break;
                case "logout":
                    Leave(s);
                    Send(s, Obj("c", "logout"));
                    break;
                case "join":
                    if (r == null || s.Joined || m.GetUtfString("r") != r.Name)
                    {
                        Send(s, Obj("c", "joinerr", "m", r == null ? "not logged in" : s.Joined ? "already in the room" : "no room " + m.GetUtfString("r")));
                        break;
                    }
                    s.Joined = true;
                    Send(s, Obj("c", "join"));
                    Send(s, Prox(r.Visible.OrderBy(p => p != s.Player), new Player[0]));   // its own user first, as the client needs
                    Broadcast(r, Prox(new[] { s.Player }, new Player[0]), s);
                    if (r.Players.Count == r.Model * 2 && r.Visible.Count() == r.Players.Count) r.Phase = Phase.Loading;
                    else if (r.FillAt == double.MaxValue) r.FillAt = Now + (r.Debug ? 0 : Options.Wait);
                    break;
                case "leave":
                    Send(s, Obj("c", "exit"));
                    Leave(s);
                    break;
                case "ext":
                    Extension(s, r, m.GetUtfString("cmd"), m.GetSFSObject("p"));
                    break;
            }
        }

        /// <summary>The player with this id if it is the sender's own or one of its robots.</summary>
        static Player Own(Session s, ISFSObject data)
        {
            int id = data.GetInt("Playerid");
            return s.Room.Players.FirstOrDefault(p => p.Id == id && (p == s.Player || p.Client == null && p.OwnerId == s.Player.Id));
        }

        void Extension(Session s, Room r, string cmd, ISFSObject p)
        {
            var data = p.GetSFSObject("data");
            Player who = r != null && s.Joined && data != null ? Own(s, data) : null;
            string error = r == null || !s.Joined ? "not in a room" : data == null ? "no data" : who == null ? "not your player" : null;
            switch (error == null ? cmd : null)
            {
                case "c2c_move":
                case "c2c_stop":
                    Put(who.Vars, "X", (double)data.GetFloat("X"));
                    Put(who.Vars, "Z", (double)data.GetFloat("Z"));
                    Put(who.Vars, "Speed", (double)data.GetFloat("Movespeed"));
                    Put(who.Vars, "Updatetime", (double)Ms);
                    goto case "c2c_faceto";
                case "c2c_faceto":
                    Put(who.Vars, "Fwdfacex", (double)data.GetFloat("Fwdfacex"));
                    Put(who.Vars, "Fwdfacez", (double)data.GetFloat("Fwdfacez"));
                    goto case "c2c_skill";
                case "c2c_skill":
                    Broadcast(r, Ext(cmd, data), s);
                    int trick;
                    if (cmd == "c2c_skill" && Tricks.TryGetValue(who.Vars.GetInt("Avatar"), out trick) && data.GetInt("Skillid") == trick) SetVars(r, who, "Power", 0);
                    return;
                case "c2c_BattleLoaded":
                    Broadcast(r, Ext(cmd, data));
                    who.Loaded = true;
                    if (r.Phase == Phase.Loading && r.Players.All(x => x.Loaded)) Start(r);
                    return;
                case "c2c_hurt":
                    {
                        int id = data.GetInt("Targetid");
                        var target = r.Players.FirstOrDefault(x => x.Id == id);
                        if (target == null) { error = "no player " + id; break; }
                        if (r.Phase != Phase.Running || target.Vars.GetInt("State") == 1 || data.GetInt("Targetlifeframe") != target.Vars.GetInt("Lifeframe"))
                            return;
                        Broadcast(r, Ext(cmd, data));
                        int life = Math.Max(0, target.Vars.GetInt("Life") - Options.Damage);
                        if (life > 0) { SetVars(r, target, "Life", life, "Behittime", (double)Ms); return; }
                        SetVars(r, target, "Life", 0, "Behittime", (double)Ms, "State", 1);
                        Broadcast(r, Ext("s2c_PlayerDie", Obj("Playerid", target.Id, "X", (float)target.Vars.GetDouble("X"), "Z", (float)target.Vars.GetDouble("Z"),
                            "Fwdfacex", (float)target.Vars.GetDouble("Fwdfacex"), "Fwdfacez", (float)target.Vars.GetDouble("Fwdfacez"), "Time", Ms,
                            "Rebirthcfg", Options.Respawn, "HitPlayerName", who.Name, "HitPlayerid", who.Id)));
                        After(Options.Respawn, () => Rebirth(r, target));
                    }
                    return;
                case "c2s_AddPower":
                    if (r.Phase != Phase.Running) return;
                    int gain = data.GetInt("GroundModify");
                    SetVars(r, who, "Power", who.Vars.GetInt("Power") + gain, "Score", who.Vars.GetInt("Score") + gain, "AuUpPowerT", (double)Ms);
                    return;
                case "Req_BattleReport":
                    Send(s, Ext("Resp_BattleReport", new SFSObject()));
                    if (who != s.Player || who.Reported || r.Phase < Phase.Running || r.Phase == Phase.Done) return;
                    who.Reported = true;
                    r.Reports++;
                    float own = data.GetFloat("Owner"), enemy = data.GetFloat("Enemy");
                    r.Red += who.Faction == 1 ? own : enemy;
                    r.Blue += who.Faction == 1 ? enemy : own;
                    if (r.Humans.All(x => x.Reported)) Result(r);
                    return;
                default:
                    if (error == null) error = "unknown command " + cmd;
                    break;
            }
            Options.Log.WriteLine("battle: cannot serve {0}: {1}", cmd, error);
            Send(s, Ext("s2c_error", Obj("ErrorCode", error, "Reqiestid", p.GetLong("seq").ToString())));
        }
    }
}
