/*
 * Tests the ways out of a match or battle: quitting on the match window, Esc with a confirm
 * dialog, the server stopping, and a server error. Each one ends back on the role selection
 * window. FailingLog is put on the server's options to make the battle start fail.
 */
using System.IO;
using Xunit;
using static Tests.Battle.MatchTests;

namespace Tests.Battle
{
    public class LeaveTests
    {
        [Fact]
        public void QuitOnTheMatchWindowGoesBackToSelectRoleWhereFightWorksAgain()
        {
            using (var server = Servers.Start(wait: 60))
            using (var game = Fight(server))
            {
                game.Screen("MatchWindow/txt_matchNum  Text: 1/6", 300);
                game.Send("click btn_quit");
                game.Send("frames 5", "screen");
                game.Expect("IMGUI:");
                game.Expect("SelectRoleWindow/layer_equip/img_equip");
                // Only the last dump is checked, so earlier dumps that still show the match window
                // do not count.
                Assert.DoesNotContain("MatchWindow", game.Output.Substring(game.Output.LastIndexOf("IMGUI:")));
                Assert.Contains("Disconnect.process", game.Output);
                game.Screen("SelectRoleWindow/btn_fight  Button", 10);
                game.Send("click btn_fight");
                // The second Fight must log in again from scratch.
                Logged(game, "onSmartFoxLogin: username:Player", 2);
                game.Screen("MatchWindow/txt_matchNum  Text: 1/6", 300);
                // quitting while still "Connecting" (no battle controller yet) gives Fight back too
                game.Send("click btn_quit", "click btn_fight", "click btn_quit");
                // Fight must be back as a plain, interactable Button after the quick quit.
                game.Screen("SelectRoleWindow/btn_fight  Button", 1);
                game.Quit();
            }
        }

        [Fact]
        public void EscInBattleAsksAndLeaves()
        {
            using (var server = Servers.Start(duration: 60))
            using (var game = Fight(server))
            {
                game.Screen("ImageTimerBg/Text  Text: 00:5", 2000);
                game.Send("key Escape");
                game.Screen("Do you really want to leave?", 50);
                game.Send("click btn_positive");
                game.Screen("SelectRoleWindow/btn_fight", 100);
                game.Quit();
            }
        }

        [Fact]
        public void TheServerDroppingTheConnectionShowsNetworkDisconnectedThenSelectRole()
        {
            using (var server = Servers.Start(duration: 60))
            using (var game = Fight(server))
            {
                game.Screen("ImageTimerBg/Text  Text: 00:5", 2000);
                server.Stop();
                game.Screen("Network Disconnected. The battle has ended.", 500);
                game.Send("click btn_positive");
                game.Screen("SelectRoleWindow/btn_fight", 100);
                game.Quit();
            }
        }

        /// <summary>Fails the server's extension while it starts the battle, so it answers the last c2c_BattleLoaded with s2c_error.</summary>
        sealed class FailingLog : StringWriter
        {
            /// <summary>
            /// Only this two-argument overload throws, and only for a format containing " started
            /// for ". The params overload swallows every other line, so the log prints nothing.
            /// </summary>
            public override void WriteLine(string format, object arg0, object arg1) { if (format.Contains(" started for ")) throw new InvalidDataException("start failed"); }
            public override void WriteLine(string format, params object[] args) { }
        }

        [Fact]
        public void AServerErrorShowsAnAlertThenSelectRole()
        {
            using (var server = Servers.Start(duration: 60))
            {
                // The log is set before Fight so it is already in place when the battle starts.
                server.Options.Log = new FailingLog();
                using (var game = Fight(server))
                {
                    game.Screen("Unexpected server error occurred.", 2000);
                    game.Send("click btn_positive");
                    game.Screen("SelectRoleWindow/btn_fight", 100);
                    game.Quit();
                }
            }
        }
    }
}
