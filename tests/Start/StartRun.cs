using System.IO;
using System.Net;
using System.Net.Sockets;
using GameServerStub;
using Xunit;

namespace Tests.Start
{
    /// <summary>A Game whose server is not up yet: it is started later on the port the game was given.</summary>
    static class StartRun
    {
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static GamePlayer Game(int port, params string[] sets)
        {
            string url = "http://127.0.0.1:" + port;
            var all = new System.Collections.Generic.List<string> { "useLua=false", "useRemote=false", "httpEndpoint=" + url + "/www/json.php", "cfgURL=" + url + "/game_cdn/" };
            all.AddRange(sets);
            return new GamePlayer("Game", all.ToArray());
        }

        public static GameServer Server(int port, TextWriter log = null)
        {
            var server = new GameServer(new ServerOptions { HttpPort = port, BattlePort = 0, Log = log ?? TextWriter.Null });
            server.Start();
            return server;
        }

        /// <summary>Runs frames until text is on the screen and returns that whole screen.</summary>
        public static string Screen(GamePlayer game, string until, int frames = 3000)
        {
            string screen = game.Look("until " + until + " " + frames);
            Assert.Contains(until, screen);
            game.Send("frames 1");
            return screen;
        }
    }
}
