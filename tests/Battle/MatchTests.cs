/*
 * Plays the game through GamePlayer against a stub game server and checks matching, the prepare
 * screen with its countdown, and the result screen over two matches. GamePlayer collects printed
 * screens and log lines in Output. Shown and Logged both read from that text: Shown picks a value
 * from the newest screen, and Logged advances frames until a text has appeared often enough. Every
 * test opens the server and the game in using blocks, so both are disposed even when an assertion
 * fails.
 */
using System;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Battle
{
    public class MatchTests
    {
        /// <summary>Starts the game and clicks Fight on select role.</summary>
        internal static GamePlayer Fight(GameServerStub.GameServer server)
        {
            var game = GamePlayer.Game(server);
            game.Screen("SelectRoleWindow/btn_fight");
            game.Send("click btn_fight");
            return game;
        }

        /// <summary>The text or value printed for PATH in the last screen.</summary>
        internal static string Shown(GamePlayer game, string path)
        {
            // The last line holding PATH followed by two spaces wins, so the newest screen is
            // read. For example, "MatchWindow/txt_tip  Text: Quick Matching" yields "Text: Quick
            // Matching". The result is null when no such line exists.
            string line = game.Output.Split('\n').LastOrDefault(l => l.Contains(path + "  "));
            return line == null ? null : line.Substring(line.IndexOf(path + "  ") + path.Length + 2);
        }

        /// <summary>Runs frames until the log holds text count times.</summary>
        internal static void Logged(GamePlayer game, string text, int count = 1, int seconds = 40)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // Regex.Escape makes text match literally, so parentheses or dots in it are not read
            // as pattern syntax. The count covers every occurrence in the whole output, not only
            // those since the last call.
            while (Regex.Matches(game.Output, Regex.Escape(text)).Count < count)
            {
                // On timeout the whole output so far is attached to the failure to show what was
                // logged instead.
                if (DateTime.Now > end) throw new Xunit.Sdk.XunitException("not logged: " + text + "\n--- output ---\n" + game.Output);
                // Each round advances five frames and then sleeps 50 ms, giving the server time to
                // answer between rounds.
                game.Send("frames 5");
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void FightJoinsTheRoomCountsItsUsersAndTheServerFillsItWithOwnRobots()
        {
            using (var server = Servers.Start(wait: 1))
            using (var game = Fight(server))
            {
                // With one human in the room, the match window must show one user out of six
                // before the robots fill the remaining places.
                game.Screen("MatchWindow/txt_matchNum  Text: 1/6", 300);
                Assert.Equal("Text: Quick Matching", Shown(game, "MatchWindow/txt_tip"));
                // The login name must be Player1 followed by digits; the exact number is left
                // free.
                Assert.Matches("onSmartFoxLogin: username:Player1\\d+", game.Output);
                // the server takes c2c_BattleLoaded for a robot only from the player that is its Parentid
                for (int id = 2; id <= 6; id++) Logged(game, "User:Robot" + id + "(" + id + ") is prepared");
                game.Quit();
            }
        }

        [Fact]
        public void PrepareShowsBothSidesGlowsAsEachLoadsThenSweepAndCountdownStartTheBattle()
        {
            using (var server = Servers.Start(duration: 30))
            using (var game = Fight(server))
            {
                // Waiting for the third right-side header means the prepare window has been
                // printed before the headers on both sides are read.
                game.Screen("BatllePrepareWindow/PlayerHeadLineRight3/img_bg", 500);
                Assert.Equal("Text: Player10001", Shown(game, "PlayerHeadLineLeft1/Text"));
                Assert.Equal("Image: battle_avatar_head_2", Shown(game, "PlayerHeadLineLeft1/Image"));
                Assert.NotNull(Shown(game, "PlayerHeadLineLeft1/img_glow"));
                Assert.Matches("Text: Robot\\d", Shown(game, "PlayerHeadLineRight3/Text"));
                Assert.Matches("Image: battle_avatar_head_[12]", Shown(game, "PlayerHeadLineRight3/Image"));
                Assert.Contains(":Blue)", game.Output);     // the tint of each header comes from its faction
                Assert.Contains(":Red)", game.Output);
                // time=30 matches the duration passed to Servers.Start above.
                Logged(game, "onReceive_s2c_BattleStart:time=30");
                // Once the battle has started, all six ids, the player and the five robots, must
                // have been reported prepared.
                for (int id = 1; id <= 6; id++) Assert.Contains("(" + id + ") is prepared", game.Output);
                // the countdown only comes once the travel camera has reached "done"
                foreach (string n in new[] { "3", "2", "1" }) game.Screen("text_countdown  Text: " + n, 300);
                // With a 30-second battle the timer must read 00:2 followed by some digit once the
                // countdown is over; matching only the prefix leaves the exact second free.
                game.Screen("ImageTimerBg/Text  Text: 00:2", 500);
                Assert.Equal("Text: 0 P", Shown(game, "ImageScoreBg/Text"));
                game.Quit();
            }
        }

        [Fact]
        public void OverShowsTheServerResultAndOkLeadsToASecondMatch()
        {
            // duration: 3 keeps each battle short, so two full matches fit within the waits of
            // this test.
            using (var server = Servers.Start(duration: 3))
            using (var game = Fight(server))
            {
                for (int match = 0; match < 2; match++)
                {
                    game.Screen("OverWindow/txt_right", 5000);
                    // match + 1 is passed because Logged counts every occurrence in the output,
                    // and in the second round the output still holds the first match's line.
                    Logged(game, "比赛结果服务器端计算", match + 1);
                    string[] lines = game.Output.Split('\n');
                    // Last takes the newest of each result line, so the lines compared are those
                    // of the current match.
                    string local = lines.Last(l => l.Contains("比赛结果本地计算")), served = lines.Last(l => l.Contains("比赛结果服务器端计算"));
                    // the server's result is the mean of the reports, here the one report of this player
                    Assert.Equal(local.Substring(local.IndexOf("myside")), served.Substring(served.IndexOf("myside")));
                    // Groups 1 and 2 are the two sides' whole-number percentages. For example,
                    // "myside = 60  otherside = 40" must be shown as 60.0% on the left and 40.0%
                    // on the right.
                    var m = Regex.Match(served, "myside = (\\d+)  otherside = (\\d+)");
                    // A fresh screen is requested after two frames, and the expected texts must be
                    // in the output before Shown reads the percentages from it.
                    game.Send("frames 2", "screen");
                    game.Expect("IMGUI:");
                    game.Expect("OverWindow/line_right");
                    Assert.Equal("Text: " + m.Groups[1].Value + ".0%", Shown(game, "OverWindow/txt_left"));
                    Assert.Equal("Text: " + m.Groups[2].Value + ".0%", Shown(game, "OverWindow/txt_right"));
                    // A larger own share must show the win image; equal shares are expected to
                    // show the lose image.
                    Assert.Contains(int.Parse(m.Groups[1].Value) > int.Parse(m.Groups[2].Value) ? "OverWindow/img_win" : "OverWindow/img_lose", game.Output);
                    game.Send("click btn_ok");
                    // OK returns to role select, where the next round clicks Fight again.
                    game.Screen("SelectRoleWindow/btn_fight", 200);
                    // the battle map is gone: the pathing grid (F8) draws nothing and does not fail
                    game.Send("key F8", "frames 5", "key F8", "frames 2", "screen");
                    game.Expect("uGUI:");
                    // The check covers all output gathered so far, so an exception from any
                    // earlier step also fails it.
                    Assert.DoesNotContain("Exception", game.Output);
                    game.Send("click btn_fight");
                }
                game.Quit();
            }
        }
    }
}
