/*
 * Starts the game with Lua on and tests two things: calls into the Lua state through AppBase, and
 * the VelleNo client's framing over a real loopback TCP socket. Start stops at the missing main
 * script but leaves the config tables loaded through Lua. In the socket test a listener plays the
 * server: it reads the frames the client sends and writes frames that the client must dispatch
 * into a small Lua receiver. The test also covers connect, disconnect and reconnect callbacks.
 * Frame, Put, Get and Read build and parse big-endian words.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CyneTra;
using UnityEngine;
using UT_Data;
using uLua;
using VelleNo;
using Xunit;

namespace Tests.Library
{
    /// <summary>Game started with useLua=true (in-process): the ToLua stand-in's state, LuaConfig, AppBase's Lua calls and the VelleNo client it dispatches.</summary>
    public class LuaBridgeTests
    {
        /// <summary>Starts Game as the player does, with Lua on; it goes as far as "main", which the repository does not ship.</summary>
        static StandInPlayer StartLua(StringWriter log)
        {
            StandInPlayer player = MapRoutingTests.World(log);
            player.Start(typeof(Game).Assembly, "Game", "useLua=true", "useRemote=false", "cfgURL=http://127.0.0.1:9/", "httpEndpoint=http://127.0.0.1:9/www/json.php");
            player.Frames(2);
            return player;
        }
        /// <summary>
        /// Exactly one return value is required; converting it to double means the comparison does
        /// not depend on which numeric type it is boxed as.
        /// </summary>
        static double Num(object[] rets) { return Convert.ToDouble(Assert.Single(rets)); }

        [Fact]
        public void LuaStartLoadsConfigThroughLuaAndTheCallsWorkOnTheState()
        {
            var log = new StringWriter();
            StandInPlayer player = StartLua(log);
            try
            {
                // The log must show main could not be opened, while the asset and skill tables
                // were still loaded before that.
                Assert.Contains("cannot open main", log.ToString());
                Assert.Equal("prefab/bullet/bullet_1", UT_Config.Data.Find<DAsset>(9001).path);
                Assert.Equal(0.1f, UT_Config.Data.Find<DSkill>(1101).fireTime, 3);

                // CreateFunction runs the chunk and returns the function named by its second
                // argument.
                LuaFunction twice = AppBase.CreateFunction("function Twice(x) return x * 2 end", "Twice");
                Assert.Equal(42, Num(AppBase.LuaCall(twice, 21)));
                Assert.Equal(10, Num(AppBase.LuaGCall("Twice", 5)));
                AppBase.CreateFunction("Calc = { k = 3 } function Calc:mul(x) return self.k * x end function Calc.add(a, b) return a + b end", "Calc.add");
                // The bool picks the call form: false passes Calc as self, giving 3 * 4 = 12,
                // while true calls the function plainly, giving 2 + 3 = 5.
                Assert.Equal(12, Num(AppBase.LuaCCall("Calc", "mul", false, 4)));
                Assert.Equal(5, Num(AppBase.LuaCCall("Calc", "add", true, 2, 3)));
                // A table that does not exist yields null.
                Assert.Null(AppBase.LuaCCall("Nothing", "add", true, 2, 3));

                // ReLoad runs the module again from the search paths (data/Config/Lua/skill.lua).
                AppBase.CreateFunction("GameConfig.skill = nil", "x");
                Assert.Null(AppBase.GetTable("GameConfig.skill"));
                AppBase.ReLoad("skill");
                Assert.NotNull(AppBase.GetTable("GameConfig.skill"));
            }
            finally { player.Quit(); }
        }

        /// <summary>
        /// Builds a 20-byte frame: type, total length 20, a zero word, the hash of the body, then
        /// the body, which is the value big-endian. For example, 300 becomes 00 00 01 2C.
        /// </summary>
        static byte[] Frame(uint type, int value)
        {
            var body = new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
            var frame = new byte[20];
            uint crc = Message.GetHash(ref body, 0, 4);
            Put(frame, 0, type); Put(frame, 4, 20u); Put(frame, 8, 0u); Put(frame, 12, crc);
            body.CopyTo(frame, 16);
            return frame;
        }
        static void Put(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        /// <summary>
        /// The shifted bytes form an int that is cast to uint, so a top byte of 0x80 or more still
        /// gives the full unsigned value.
        /// </summary>
        static uint Get(byte[] b, int at) { return (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]); }
        static byte[] Read(NetworkStream s, int n)
        {
            var b = new byte[n];
            // Loops because one socket read may return fewer bytes than asked for; a read of 0
            // means the peer closed, which throws.
            for (int got = 0; got < n;) { int r = s.Read(b, got, n - got); if (r == 0) throw new EndOfStreamException(); got += r; }
            return b;
        }
        static void Until(StandInPlayer player, Func<bool> done)
        {
            // Up to 500 frames, each followed by a 2 ms sleep to give the client's I/O time, then
            // the condition is asserted.
            for (int i = 0; i < 500 && !done(); i++) { player.Frames(1); System.Threading.Thread.Sleep(2); }
            Assert.True(done());
        }

        [Fact]
        public void VelleNoClientSendsFramesAndDispatchesTheOnesItReceives()
        {
            // Port 0 lets the system choose a free port, which is read back for the client.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            StandInPlayer player = StartLua(new StringWriter());
            try
            {
                // A receiver in the Lua state (the game's own Lua application is not in the repository): records what is dispatched.
                AppBase.CreateFunction("GameApp = { got = {} } function GameApp:InvokeLua(cls, msg, fn) if fn == 'OnRespond' then table.insert(self.got, msg.Type .. ':' .. msg:ReadInt()) end end"
                    + " function Got() return table.concat(GameApp.got, ',') end", "Got");
                bool connected = false, disconnected = false;
                AppBase.CreateClient(AppBase.GameLogic, 16);
                // Accepting starts before Connect, so the client's connection is taken by this
                // task.
                Task<TcpClient> accept = listener.AcceptTcpClientAsync();
                AppBase.Connect(AppBase.GameLogic, "127.0.0.1", port, () => connected = true, () => disconnected = true);
                Until(player, () => connected);
                NetworkStream server = accept.Result.GetStream();

                AppBase.SendEmptyMessage(0x1234);
                byte[] head = Read(server, 16);
                // An empty message is a 16-byte header: the type, length 16, and in the fourth
                // word the hash the client writes for an empty body.
                Assert.Equal(new uint[] { 0x1234, 16, 2166136261u }, new[] { Get(head, 0), Get(head, 4), Get(head, 12) });
                Message message = Message.CreateEmpty(0x55);
                message.WriteInt(7);
                AppBase.SendMessage(AppBase.GameLogic, message);
                byte[] full = Read(server, 20);
                Assert.Equal(new uint[] { 0x55, 20, 7 }, new[] { Get(full, 0), Get(full, 4), Get(full, 16) });
                // The fourth header word must be the hash of the four body bytes.
                Assert.Equal(Message.GetHash(ref full, 16, 4), Get(full, 12));

                // Two frames in one write, a third split across writes, all beyond the 16-byte buffer.
                byte[] a = Frame(0x101, 1), b = Frame(0x102, -2), c = Frame(0x103, 300);
                var both = new byte[40]; a.CopyTo(both, 0); b.CopyTo(both, 20);
                server.Write(both);
                server.Write(c, 0, 7);
                server.Flush();
                System.Threading.Thread.Sleep(50);
                server.Write(c, 7, 13);
                // Frames 0x101, 0x102 and 0x103 must reach Lua in order as 257, 258 and 259 with
                // their values; the -2 shows the value is read as signed.
                Until(player, () => (string)AppBase.LuaGCall("Got")[0] == "257:1,258:-2,259:300");

                AppBase.Disconnect(AppBase.GameLogic);
                // After Disconnect the server side reads 0 bytes, the end of the stream.
                Assert.Equal(0, server.Read(new byte[1], 0, 1));

                accept = listener.AcceptTcpClientAsync();
                AppBase.Connect(AppBase.GameLogic, "127.0.0.1", port, () => connected = true, () => disconnected = true);
                accept.Result.Close();
                // The server closing its end must fire the disconnect callback.
                Until(player, () => disconnected);

                // Nobody listening: the failed connect is reported as a disconnect, and a later connect gets through.
                listener.Stop();
                disconnected = connected = false;
                AppBase.Connect(AppBase.GameLogic, "127.0.0.1", port, () => connected = true, () => disconnected = true);
                Until(player, () => disconnected);
                // A new listener on the same port; the client's next Connect must reach it.
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                AppBase.Connect(AppBase.GameLogic, "127.0.0.1", port, () => connected = true, () => disconnected = true);
                Until(player, () => connected);
            }
            finally { player.Quit(); listener.Stop(); }
        }
    }
}
