/*
 * Runs real battles against a GameServer built here, with any free ports, robots that deal zero
 * damage and a battle length chosen per test. The player's paint is then read from the game's
 * screen and log. Fight passes role select, waits for the battle clock and returns the faction
 * named in the prepare log. Number pulls one integer capture or fails with the whole screen. The
 * tests cover the score and F9 grid after firing, the end-screen share computed from local tile
 * counts, and the paint window's counts, its clear button and its exit path.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using GameServerStub;
using Xunit;

namespace Tests.Paint
{
    /// <summary>The paint map in a battle, from the player's start (the robots hit for no damage, so the player lives).</summary>
    public class PaintBattleTests
    {
        static GameServer Server(float duration)
        {
            // Port 0 lets the system pick free ports. Duration differs per test (60 to play, 3 to
            // reach the end screen quickly), and server output is discarded.
            var server = new GameServer(new ServerOptions { HttpPort = 0, BattlePort = 0, Duration = duration, Wait = 0.5f, Damage = 0, Log = TextWriter.Null });
            server.Start();
            return server;
        }

        /// <summary>Select role, fight, until the battle's clock runs; returns the player's faction from the prepare screen.</summary>
        static string Fight(GamePlayer game)
        {
            game.Screen("txt_name  Text: Player");
            game.Send("click btn_fight", "until ImageTimerBg/Text  Text: 00: 6000");
            // The faction is the word after "digits:" inside parentheses on the setUserHeader
            // line; for example, "(3:Red)" gives Red.
            string faction = Regex.Match(game.Expect("setUserHeader[Player"), @":\(\d+:(\w+)\)").Groups[1].Value;
            // Waits again, against the printed screen, for the timer text.
            game.Screen("ImageTimerBg/Text  Text: 00:", 6000);
            return faction;
        }

        static int Number(string screen, string pattern)
        {
            Match m = Regex.Match(screen, pattern);
            Assert.True(m.Success, pattern + " not on the screen:\n" + screen);
            return int.Parse(m.Groups[1].Value);
        }

        [Fact]
        public void FiringPaintsInTheShootersColourAndTheServerRaisesTheScore()
        {
            using (var server = Server(60))
            using (var game = GamePlayer.Game(server))
            {
                // Red's paint colour is #EB3C50; any other faction's is #2882F0.
                string colour = Fight(game) == "Red" ? "#EB3C50" : "#2882F0";
                Assert.Equal(0, Number(game.Look(), @"ImageScoreBg/Text  Text: (\d+) P"));
                // Drags the move and fire sticks, lets 100 frames pass, then turns on the F9 grid
                // and prints one frame.
                string screen = game.Look("drag JMove 0 60", "drag JFire 0 60", "frames 100", "key F9", "frames 1");
                Assert.True(Number(screen, @"ImageScoreBg/Text  Text: (\d+) P") > 0, screen);
                // F9: four lines a tile of the 46×40 grid, white where unpainted
                Assert.True(Number(screen, "lines " + colour + @" (\d+)") > 0, screen);
                int lines = 0;
                foreach (Match m in Regex.Matches(Regex.Match(screen, "GL: .*").Value, @"lines \S+ (\d+)")) lines += int.Parse(m.Groups[1].Value);
                // Summing every colour's line count must give the whole grid: 4 × 46 × 40 = 7360.
                Assert.Equal(4 * 46 * 40, lines);
                Assert.True(Number(screen, @"lines white (\d+)") > 0, screen);
                // A second F9 turns the grid drawing off.
                Assert.DoesNotContain("GL:", game.Look("key F9", "frames 2"));
                game.Quit();
            }
        }

        [Fact]
        public void OverScreenShowsEachSidesShareOfThePaintedTiles()
        {
            using (var server = Server(3))
            using (var game = GamePlayer.Game(server))
            {
                Fight(game);
                game.Send("until txt_left 6000");
                Match local = Regex.Match(game.Expect("比赛结果本地原始"), @"myside = (\d+)/(\d+)  otherside = (\d+)/(\d+)");
                float mine = float.Parse(local.Groups[1].Value), other = float.Parse(local.Groups[3].Value);
                // The total is the whole grid, 46 × 40 = 1840 tiles.
                Assert.Equal("1840", local.Groups[2].Value);
                Assert.True(mine + other > 0);
                // The share is rounded to whole percent. For example, mine 30 and other 10 give
                // 75, shown as 75.0% on the left and 25.0% on the right.
                int share = (int)Math.Round(mine / (mine + other) * 100);
                game.Screen("txt_left  Text: " + share + ".0%");
                game.Expect("txt_right  Text: " + (100 - share) + ".0%");
                game.Quit();
            }
        }

        [Fact]
        public void PaintWindowCountsPaintClearsItAndLeavesTheBattleThroughTheAlert()
        {
            using (var server = Server(60))
            using (var game = GamePlayer.Game(server))
            {
                Fight(game);
                // Opens the paint window from the F7 menu after 100 frames of battle.
                string screen = game.Look("frames 100", "key F7", "frames 1", "click 喷涂", "frames 2");
                Assert.Contains("window \"喷涂状态\"", screen);
                // The Ground row reads ":painted/total"; the first number must be positive here.
                int paints = Number(screen, @"label: Ground\s+label: :(\d+)/\d+");
                Assert.True(paints > 0 && Number(screen, @"label: Ground\s+label: :\d+/(\d+)") > 0, screen);
                // Clearing lowers the painted count below what it was.
                Assert.True(Number(game.Look("click 清空日志", "frames 2"), @"label: Ground\s+label: :(\d+)/") < paints);
                game.Send("click 退出绘制场景");
                // Leaving the painting scene ends the battle through a disconnect alert, whose
                // positive button returns to the lobby's fight button.
                game.Screen("text_alert_content  Text: Network Disconnected. The battle has ended.");
                game.Send("click btn_positive");
                game.Screen("btn_fight  Button");
                game.Quit();
            }
        }
    }
}
