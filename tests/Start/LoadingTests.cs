/*
 * Checks the game's start-up: the loading bar and version, the login against a local server, where
 * the device token travels in an HTTP request, the no-server alert with its report and retry
 * buttons, and the test login window. Most tests drive a game through screen text and clicks. One
 * runs the HTTP client in this process against a bare TcpListener, so it can read the request
 * exactly as it was sent.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Assets.Target.App.Game.Network.Http;
using Xunit;

namespace Tests.Start
{
    public class LoadingTests
    {
        static int Percent(string screen)
        {
            // Takes the digits before % in the slider text; with no match the group is empty and
            // int.Parse throws FormatException.
            return int.Parse(Regex.Match(screen, @"slider_progress/Text  Text: (\d+)%").Groups[1].Value);
        }

        [Fact]
        public void PreloadMovesTheBarShowsTheVersionAndTheLoginGivesUidAndPoints()
        {
            using (var server = Servers.Start())
            using (var game = GamePlayer.Game(server))
            {
                // The percent shown when the version first appears must rise by at least 10 within
                // 20 more frames and still be at most 99, so the bar moves while preload is still
                // running.
                int first = Percent(StartRun.Screen(game, "txt_version  Text: ver:1.0", 300));
                game.Send("frames 20");
                Assert.InRange(Percent(StartRun.Screen(game, "txt_version  Text: ver:1.0")), first + 10, 99);
                // The login is done once the name Player10001 shows, with 0 trophies beside it.
                Assert.Contains("txt_trophy  Text: 0", StartRun.Screen(game, "txt_name  Text: Player10001"));
                Assert.DoesNotContain("Unable to open archive file", game.Output);
                game.Quit();
            }
        }

        [Fact]
        public void TheLoginSendsTheDeviceTokenInThePostBodyAndNotInTheUrl()
        {
            Support.InProcess.World();
            // Port 0 lets the system pick a free loopback port, which is read back from
            // LocalEndpoint to build the endpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            HttpClient client = HttpClient.singleton;
            client.Endpoint = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/www/json.php";
            client.Session.UserToken = "device-7";
            var cmd = new HttpCommand { Name = "ul", OnResponse = r => { } };
            cmd.Params["deviceId"] = client.Session.UserToken;
            client.SendCommand(cmd);
            client.ProcessCommands();
            // The started listener queues the client's connection, so it can still be accepted
            // after ProcessCommands has returned.
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                var reader = new StreamReader(peer.GetStream());
                string requestLine = reader.ReadLine();
                int length = 0;
                // Headers are read up to the empty line that ends them. Substring(15) drops
                // "Content-Length:", and int.Parse accepts the leading space.
                for (string h; !string.IsNullOrEmpty(h = reader.ReadLine()); )
                    if (h.StartsWith("Content-Length:")) length = int.Parse(h.Substring(15));
                char[] body = new char[length];
                reader.ReadBlock(body, 0, length);
                // The token must be absent from the request line, which carries the URL, and
                // present in the body as _su=device-7.
                Assert.DoesNotContain("device-7", requestLine);
                Assert.Contains("_su=device-7", new string(body));
            }
            listener.Stop();
        }

        [Fact]
        public void ServerDownAlert_ReportOpensSupport_RetryLogsInOnceTheServerIsUp()
        {
            int port = StartRun.FreePort();
            using (var game = StartRun.Game(port))
            {
                // No server listens on the free port yet, so the login fails into this alert. The
                // server starts only after Report and its Helpshift conversation have been
                // checked, and Retry must then log in.
                game.Screen("text_alert_content  Text: No Server Connection, Retry Now");
                game.Send("click btn_negative");
                game.Expect("Helpshift: show Conversation");
                game.Send("click ButtonNormal");
                game.Screen("btn_negative/Text  Text: Report");
                using (StartRun.Server(port))
                {
                    game.Send("click btn_positive");
                    game.Screen("txt_name  Text: Player10001");
                    game.Quit();
                }
            }
        }

        [Fact]
        public void TestLoginWithModelAndNameLogsInAsThatName()
        {
            int port = StartRun.FreePort();
            var log = new StringWriter();
            using (var game = StartRun.Game(port))
            {
                game.Screen("btn_negative/Text  Text: Report");
                game.Send("click ButtonTest");
                game.Screen("UserLoginWindow/input_playerName");
                game.Send("type input_model 10", "type input_playerName tester");
                // TextWriter.Synchronized locks each write, so the server can write the log while
                // this test reads it. The server must map the typed name tester to uid 10001.
                using (StartRun.Server(port, TextWriter.Synchronized(log)))
                {
                    game.Send("click btn_ok");
                    game.Screen("txt_name  Text: Player10001");
                    Assert.Contains("device tester is uid 10001", log.ToString());
                    game.Send("click btn_fight");
                    game.Screen("/20");
                    game.Quit();
                }
            }
        }
    }
}
