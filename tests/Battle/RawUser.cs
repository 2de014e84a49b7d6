/*
 * Acts as a second human player by opening its own TCP connection to the stub's battle port and
 * exchanging SFSObject messages through Wire. A background thread appends every incoming message
 * to got and pulses any waiter; Wait scans the same list under the same lock. The constructor logs
 * in, reads its Id from the login reply and joins the room named in that reply. After that, tests
 * send extension requests with Ext and use LoadWithRobots to report this user and its robots
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities.Data;

namespace Tests.Battle
{
    /// <summary>A second human in the game's room, speaking the battle server's messages straight over the wire.</summary>
    public sealed class RawUser : IDisposable
    {
        readonly TcpClient tcp;
        readonly Stream stream;
        /// <summary>
        /// Messages received but not yet consumed by Wait, in arrival order; all access is under a
        /// lock on this list.
        /// </summary>
        readonly List<SFSObject> got = new List<SFSObject>();
        /// <summary>
        /// Sequence number written into each extension request, starting at 0 and rising by one
        /// with every Ext call.
        /// </summary>
        long seq;
        /// <summary>
        /// Set from the login reply; robots whose Parentid equals it belong to this user.
        /// </summary>
        public int Id;
        public readonly string Name;
        public readonly List<int> Robots = new List<int>();

        public RawUser(GameServerStub.GameServer server, string name, int role = 1)
        {
            Name = name;
            tcp = new TcpClient("127.0.0.1", server.BattlePort);
            stream = tcp.GetStream();
            // The reader loop ends when Wire.Read returns null, or when Dispose closes the stream
            // and an IOException or ObjectDisposedException is caught. As a background thread it
            // does not keep the process alive.
            new Thread(() => { try { for (SFSObject m; (m = Wire.Read(stream)) != null; ) lock (got) { got.Add(m); Monitor.PulseAll(got); } } catch (IOException) { } catch (ObjectDisposedException) { } }) { IsBackground = true }.Start();
            var d = new SFSObject();
            d.PutInt("model", 3); d.PutInt("gameuid", 0); d.PutInt("role", role);
            Send("login", "u", name, "p", "", "z", server.Options.Zone, "d", d);
            // The reader thread is already running when login is sent, so the reply lands in got
            // before or while Wait looks for it.
            var login = Wait(m => m.GetUtfString("c") == "login");
            Id = login.GetSFSObject("u").GetSFSObject("v").GetInt("Id");
            Send("join", "r", login.GetSFSObject("d").GetUtfString("room_id"));
        }

        void Send(string c, params object[] kv)
        {
            var m = new SFSObject();
            m.PutUtfString("c", c);
            // kv is read as key/value pairs: a string value is stored as a UTF string, and any
            // other value is cast to ISFSObject.
            for (int i = 0; i < kv.Length; i += 2)
                if (kv[i + 1] is string s) m.PutUtfString((string)kv[i], s); else m.PutSFSObject((string)kv[i], (ISFSObject)kv[i + 1]);
            Wire.Write(stream, m);
        }

        /// <summary>An extension request; values are int, float or long as the message's fields are typed.</summary>
        public void Ext(string cmd, params object[] kv)
        {
            var data = new SFSObject();
            for (int i = 0; i < kv.Length; i += 2)
                switch (kv[i + 1]) { case int n: data.PutInt((string)kv[i], n); break; case float f: data.PutFloat((string)kv[i], f); break; default: data.PutLong((string)kv[i], (long)kv[i + 1]); break; }
            var p = new SFSObject();
            p.PutSFSObject("data", data);
            p.PutLong("seq", seq++);
            Send("ext", "cmd", cmd, "p", p);
        }

        /// <summary>Waits for a message received since the last Wait that matches.</summary>
        public SFSObject Wait(Func<SFSObject, bool> match, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            lock (got)
                while (true)
                {
                    // Every message up to and including the match is removed, so the next Wait
                    // only sees later ones. For example, with [a, b, c] and a match on b, only c
                    // is left.
                    int i = got.FindIndex(m => match(m));
                    if (i >= 0) { var m = got[i]; got.RemoveRange(0, i + 1); return m; }
                    if (DateTime.Now > end) throw new Xunit.Sdk.XunitException("not received by " + Name);
                    // Waits up to 200 ms or until the reader pulses, then scans again; the
                    // deadline is checked before each wait.
                    Monitor.Wait(got, 200);
                }
        }

        /// <summary>An extension message with this cmd whose data passes the test.</summary>
        public ISFSObject WaitExt(string cmd, Func<ISFSObject, bool> match = null, int seconds = 30)
        {
            // The match function is given only the data object inside p, and that same object is
            // returned.
            return Wait(m => m.GetUtfString("c") == "ext" && m.GetUtfString("cmd") == cmd && (match == null || match(m.GetSFSObject("p").GetSFSObject("data"))), seconds)
                .GetSFSObject("p").GetSFSObject("data");
        }

        /// <summary>Waits for the robots the server gives this user, then reports itself and them loaded; returns the other human's id.</summary>
        public int LoadWithRobots(string otherName)
        {
            int other = 0;
            Wait(m =>
            {
                if (m.GetUtfString("c") != "prox") return false;
                var au = (SFSArray)m.GetSFSArray("au");
                for (int i = 0; i < au.Size(); i++)
                {
                    var u = au.GetSFSObject(i);
                    // The other human is recognised by name prefix, and this user's robots by a
                    // Parentid equal to Id.
                    if (u.GetUtfString("n").StartsWith(otherName)) other = u.GetInt("id");
                    if (u.GetSFSObject("v").GetInt("Parentid") == Id) Robots.Add(u.GetInt("id"));
                }
                // A prox message that lists none of this user's robots does not end the wait.
                // Robots keeps its ids across calls.
                return Robots.Count > 0;
            });
            // This user's own id is reported first, then each robot; the server takes a robot's
            // load report only from its parent player.
            foreach (int id in new[] { Id }.Concat(Robots)) Ext("c2c_BattleLoaded", "Playerid", id);
            return other;
        }

        public void Dispose() { tcp.Close(); }
    }
}
