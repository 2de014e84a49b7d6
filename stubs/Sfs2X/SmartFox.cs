// Stand-in for the SmartFoxServer 2X client API (SmartFox, events, requests, config): talks to stubs/GameServer over TCP; not the real client.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X.Util
{
    public class ConfigData
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string Zone { get; set; }
        public bool Debug { get; set; }
        public bool TcpNoDelay { get; set; }
    }

    public static class ClientDisconnectionReason
    {
        public const string IDLE = "idle";
        public const string KICK = "kick";
        public const string BAN = "ban";
        public const string MANUAL = "manual";
        public const string UNKNOWN = "unknown";
    }
}

namespace Sfs2X.Logging
{
    public class Logger
    {
        internal bool Enabled;
        internal void Info(string msg) { if (Enabled) Console.WriteLine("[SFS2X] " + msg); }
    }
}

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, IDictionary args) { Type = type; Params = args; }
        public string Type { get; private set; }
        public IDictionary Params { get; private set; }

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (DictionaryEntry e in Params) parts.Add(e.Key + "=" + e.Value);
            return string.Format("[{0} {1}]", Type, string.Join(", ", parts));
        }
    }

    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGOUT = "logout";
        public const string LOGIN_ERROR = "loginError";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string PROXIMITY_LIST_UPDATE = "proximityListUpdate";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public const string MMOITEM_VARIABLES_UPDATE = "mmoItemVariablesUpdate";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string PING_PONG = "pingPong";
        public SFSEvent(string type, IDictionary args) : base(type, args) { }
    }

    /// <summary>
    /// The framing shared with stubs/GameServer: each message is one SFSObject, written as an int32
    /// length and then tagged values (little-endian); key "c" names the message.
    /// </summary>
    public static class Wire
    {
        /// <summary>
        /// Frames messages in the stub's own format rather than the SFS2X protocol: the length is
        /// written as 0, then patched once the body is encoded, and the lock keeps timer pings and
        /// other sends from interleaving on the stream.
        /// </summary>
        public static void Write(Stream stream, ISFSObject msg)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(0);
            Put(w, msg);
            w.Seek(0, SeekOrigin.Begin);
            w.Write((int)ms.Length - 4);
            w.Flush();
            lock (stream) stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
        }

        /// <summary>Null when the stream ends.</summary>
        public static SFSObject Read(Stream stream)
        {
            var head = new byte[4];
            if (!Fill(stream, head)) return null;
            var body = new byte[BitConverter.ToInt32(head, 0)];
            if (!Fill(stream, body)) return null;
            return (SFSObject)Get(new BinaryReader(new MemoryStream(body)));
        }

        static bool Fill(Stream s, byte[] buf)
        {
            for (int n = 0, r; n < buf.Length; n += r)
                if ((r = s.Read(buf, n, buf.Length - n)) <= 0) return false;
            return true;
        }

        static void Put(BinaryWriter w, object v)
        {
            switch (v)
            {
                case null: w.Write((byte)0); break;
                case bool b: w.Write((byte)1); w.Write(b); break;
                case byte b: w.Write((byte)2); w.Write(b); break;
                case short s: w.Write((byte)3); w.Write(s); break;
                case int i: w.Write((byte)4); w.Write(i); break;
                case long l: w.Write((byte)5); w.Write(l); break;
                case float f: w.Write((byte)6); w.Write(f); break;
                case double d: w.Write((byte)7); w.Write(d); break;
                case string s: w.Write((byte)8); w.Write(s); break;
                case SFSObject o:
                    w.Write((byte)9); w.Write(o.Items.Count);
                    foreach (var e in o.Items) { w.Write(e.Key); Put(w, e.Value); }
                    break;
                case SFSArray a:
                    w.Write((byte)10); w.Write(a.Items.Count);
                    foreach (var e in a.Items) Put(w, e);
                    break;
                default: throw new ArgumentException("Sfs2X wire: no encoding for " + v.GetType());
            }
        }

        static object Get(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 1: return r.ReadBoolean();
                case 2: return r.ReadByte();
                case 3: return r.ReadInt16();
                case 4: return r.ReadInt32();
                case 5: return r.ReadInt64();
                case 6: return r.ReadSingle();
                case 7: return r.ReadDouble();
                case 8: return r.ReadString();
                case 9:
                    var o = new SFSObject();
                    for (int n = r.ReadInt32(); n > 0; n--) { string k = r.ReadString(); o.Items[k] = Get(r); }
                    return o;
                case 10:
                    var a = new SFSArray();
                    for (int n = r.ReadInt32(); n > 0; n--) a.Items.Add(Get(r));
                    return a;
                default: return null;
            }
        }
    }
}

namespace Sfs2X.Requests
{
    public interface IRequest { }

    public abstract class BaseRequest : IRequest
    {
        internal readonly SFSObject Message = new SFSObject();
        internal BaseRequest(string c) { Message.PutUtfString("c", c); }
    }

    public class LoginRequest : BaseRequest
    {
        public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters) : base("login")
        {
            Message.PutUtfString("u", userName);
            Message.PutUtfString("p", password);
            Message.PutUtfString("z", zoneName);
            Message.PutSFSObject("d", parameters);
        }
    }

    public class LogoutRequest : BaseRequest { public LogoutRequest() : base("logout") { } }

    public class JoinRoomRequest : BaseRequest
    {
        /// <summary>
        /// Sends the id as text whatever its type, so room 5 and a room named "5" look the same to
        /// the server; the client tells ids from names.
        /// </summary>
        public JoinRoomRequest(object id) : base("join") { Message.PutUtfString("r", Convert.ToString(id)); }
    }

    public class LeaveRoomRequest : BaseRequest { public LeaveRoomRequest() : base("leave") { } }

    public class ExtensionRequest : BaseRequest
    {
        public ExtensionRequest(string extCmd, ISFSObject parameters) : base("ext")
        {
            Message.PutUtfString("cmd", extCmd);
            Message.PutSFSObject("p", parameters);
        }
    }
}

namespace Sfs2X
{
    /// <summary>
    /// The client: a socket thread reads messages into a queue; ProcessEvents applies them to the
    /// user/room model and raises the events, so every listener runs on the caller's thread.
    /// </summary>
    public class SmartFox
    {
        readonly Dictionary<string, EventListenerDelegate> mListeners = new Dictionary<string, EventListenerDelegate>();
        readonly ConcurrentQueue<SFSObject> mInbox = new ConcurrentQueue<SFSObject>();
        readonly Stopwatch mClock = Stopwatch.StartNew();
        readonly Logger mLog = new Logger();
        TcpClient mSocket;
        Stream mStream;
        volatile bool mClosed;
        Timer mLagTimer;
        User mMe;

        public SmartFox(bool debug) { mLog.Enabled = debug; JoinedRooms = new List<Room>(); }

        /// <summary>
        /// Ignored: events always wait in the inbox for ProcessEvents, while the client with
        /// ThreadSafeMode off raises them on its socket thread.
        /// </summary>
        public bool ThreadSafeMode { get; set; }
        public string Version { get { return "stand-in 1.0"; } }
        public string ConnectionMode { get { return "socket"; } }
        public List<Room> JoinedRooms { get; private set; }

        public void AddEventListener(string evtType, EventListenerDelegate listener)
        {
            EventListenerDelegate d;
            mListeners.TryGetValue(evtType, out d);
            mListeners[evtType] = d + listener;
        }

        public void RemoveAllEventListeners() { mListeners.Clear(); }

        /// <summary>
        /// Uses only Host, Port and TcpNoDelay; cfg.Zone and cfg.Debug are ignored, and logging
        /// follows the flag given to the constructor.
        /// </summary>
        public void Connect(ConfigData cfg)
        {
            mClosed = false;
            new Thread(() => Run(cfg)) { IsBackground = true, Name = "Sfs2X" }.Start();
        }

        void Run(ConfigData cfg)
        {
            var inner = Msg("conn");
            try
            {
                mSocket = new TcpClient { NoDelay = cfg.TcpNoDelay };
                mSocket.Connect(cfg.Host, cfg.Port);
                mStream = mSocket.GetStream();
                mLog.Info("connected to " + cfg.Host + ":" + cfg.Port);
            }
            catch (Exception ex)
            {
                mLog.Info("connect failed: " + ex.Message);
                inner.Items["success"] = false;
                mInbox.Enqueue(inner);
                return;
            }
            inner.Items["success"] = true;
            mInbox.Enqueue(inner);
            if (mClosed) mSocket.Close();
            try
            {
                for (SFSObject m; (m = Wire.Read(mStream)) != null; ) mInbox.Enqueue(m);
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            mLog.Info("connection closed");
            var lost = Msg("lost");
            // Only manual or unknown is given here; the client can also report idle, kick or ban.
            lost.PutUtfString("reason", mClosed ? ClientDisconnectionReason.MANUAL : ClientDisconnectionReason.UNKNOWN);
            mInbox.Enqueue(lost);
        }

        public void Disconnect()
        {
            mClosed = true;
            EnableLagMonitor(false);
            if (mSocket != null) mSocket.Close();
        }

        public void Send(IRequest req) { Post(((BaseRequest)req).Message); }

        void Post(SFSObject msg)
        {
            var s = mStream;
            if (s == null || mClosed) return;
            try { Wire.Write(s, msg); }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        public void EnableLagMonitor(bool enabled) { EnableLagMonitor(enabled, 4); }

        public void EnableLagMonitor(bool enabled, int intervalSec)
        {
            if (mLagTimer != null) mLagTimer.Dispose();
            mLagTimer = null;
            if (enabled)
                mLagTimer = new Timer(_ => { var p = Msg("ping"); p.PutLong("t", mClock.ElapsedMilliseconds); Post(p); },
                    null, intervalSec * 1000, intervalSec * 1000);
        }

        public void ProcessEvents()
        {
            SFSObject m;
            while (mInbox.TryDequeue(out m)) Handle(m);
        }

        static SFSObject Msg(string c) { var m = new SFSObject(); m.PutUtfString("c", c); return m; }

        Room CurrentRoom { get { return JoinedRooms.Count > 0 ? JoinedRooms[0] : null; } }

        User ToUser(ISFSObject o)
        {
            int id = o.GetInt("id");
            User u = null;
            if (mMe != null && mMe.Id == id) u = mMe;
            else if (CurrentRoom != null) CurrentRoom.Users.TryGetValue(id, out u);
            if (u == null) u = new User(id, o.GetUtfString("n"), false);
            Room.Merge(u.Vars, o.GetSFSObject("v"), v => new Entities.Variables.UserVariable(v));
            return u;
        }

        MMOItem ToItem(ISFSObject o)
        {
            int id = o.GetInt("id");
            MMOItem it = null;
            if (CurrentRoom != null) CurrentRoom.Items.TryGetValue(id, out it);
            if (it == null) it = new MMOItem(id);
            Room.Merge(it.Vars, o.GetSFSObject("v"), v => new Entities.Variables.MMOItemVariable(v));
            return it;
        }

        void Handle(SFSObject m)
        {
            var room = CurrentRoom;
            switch (m.GetUtfString("c"))
            {
                case "conn":
                    Raise(SFSEvent.CONNECTION, "success", m.Items["success"]);
                    break;
                case "lost":
                    EnableLagMonitor(false);
                    mMe = null;
                    JoinedRooms.Clear();
                    mStream = null;
                    Raise(SFSEvent.CONNECTION_LOST, "reason", m.GetUtfString("reason"));
                    break;
                case "login":
                    var me = m.GetSFSObject("u");
                    mMe = new User(me.GetInt("id"), me.GetUtfString("n"), true);
                    ToUser(me);
                    Raise(SFSEvent.LOGIN, "user", mMe, "data", m.GetSFSObject("d"));
                    break;
                case "loginerr":
                    // Only errorMessage is set; the client's LOGIN_ERROR also has errorCode, which
                    // reads as null from this Hashtable.
                    Raise(SFSEvent.LOGIN_ERROR, "errorMessage", m.GetUtfString("m"));
                    break;
                case "logout":
                    mMe = null;
                    JoinedRooms.Clear();
                    Raise(SFSEvent.LOGOUT);
                    break;
                case "join":
                    JoinedRooms.Clear();
                    JoinedRooms.Add(new Room());
                    // No params, so "room", which the client's ROOM_JOIN carries, reads as null;
                    // the joined list holds just this one empty Room.
                    Raise(SFSEvent.ROOM_JOIN);
                    break;
                case "joinerr":
                    Raise(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", m.GetUtfString("m"));
                    break;
                case "exit":
                    JoinedRooms.Remove(room);
                    // Reports only the local user's own exit and gives no "room" param, unlike the
                    // client.
                    Raise(SFSEvent.USER_EXIT_ROOM, "user", mMe);
                    break;
                case "prox":
                    {
                        var addedUsers = new List<User>(); var removedUsers = new List<User>();
                        var addedItems = new List<IMMOItem>(); var removedItems = new List<IMMOItem>();
                        var a = (SFSArray)m.GetSFSArray("ru");
                        for (int i = 0; i < a.Size(); i++)
                        {
                            User u;
                            if (room.Users.TryGetValue(a.GetInt(i), out u)) { room.Users.Remove(u.Id); removedUsers.Add(u); }
                        }
                        a = (SFSArray)m.GetSFSArray("au");
                        for (int i = 0; i < a.Size(); i++) { var u = ToUser(a.GetSFSObject(i)); room.Users[u.Id] = u; addedUsers.Add(u); }
                        a = (SFSArray)m.GetSFSArray("ri");
                        for (int i = 0; i < a.Size(); i++)
                        {
                            MMOItem it;
                            if (room.Items.TryGetValue(a.GetInt(i), out it)) { room.Items.Remove(it.Id); removedItems.Add(it); }
                        }
                        a = (SFSArray)m.GetSFSArray("ai");
                        for (int i = 0; i < a.Size(); i++) { var it = ToItem(a.GetSFSObject(i)); room.Items[it.Id] = it; addedItems.Add(it); }
                        Raise(SFSEvent.PROXIMITY_LIST_UPDATE, "addedUsers", addedUsers, "removedUsers", removedUsers,
                            "addedItems", addedItems, "removedItems", removedItems);
                    }
                    break;
                case "uvars":
                    // No changedVars param as the client gives; ToUser has already merged the sent
                    // values and deleted any sent as null.
                    Raise(SFSEvent.USER_VARIABLES_UPDATE, "user", ToUser(m.GetSFSObject("u")));
                    break;
                case "ivars":
                    Raise(SFSEvent.MMOITEM_VARIABLES_UPDATE, "mmoItem", ToItem(m.GetSFSObject("i")));
                    break;
                case "ext":
                    Raise(SFSEvent.EXTENSION_RESPONSE, "cmd", m.GetUtfString("cmd"), "params", m.GetSFSObject("p"));
                    break;
                case "pub":
                    // The extra object goes under "params", where the client's PUBLIC_MESSAGE uses
                    // "data" and also gives sender and room, both absent here.
                    Raise(SFSEvent.PUBLIC_MESSAGE, "message", m.GetUtfString("m"), "params", m.GetSFSObject("p"));
                    break;
                case "pong":
                    // lagValue is one round trip, from the send time the server echoes in t; the
                    // client reports an average of recent values.
                    Raise(SFSEvent.PING_PONG, "lagValue", (int)(mClock.ElapsedMilliseconds - m.GetLong("t")));
                    break;
            }
        }

        void Raise(string type, params object[] kv)
        {
            var args = new Hashtable();
            for (int i = 0; i < kv.Length; i += 2) args[kv[i]] = kv[i + 1];
            EventListenerDelegate d;
            if (mListeners.TryGetValue(type, out d) && d != null) d(new SFSEvent(type, args));
        }
    }
}
