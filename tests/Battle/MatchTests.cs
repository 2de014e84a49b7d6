using System.Linq;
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
            string line = game.Output.Split('\n').LastOrDefault(l => l.Contains(path + "  "));
            return line == null ? null : line.Substring(line.IndexOf(path + "  ") + path.Length + 2);
        }

        [Fact]
        public void FightJoinsTheRoomCountsItsUsersAndTheServerFillsItWithOwnRobots()
        {
            using (var server = Servers.Start(wait: 1))
            using (var game = Fight(server))
            {
                Assert.Contains("username:Player1", game.Expect("onSmartFoxLogin: username:"));
                game.Screen("MatchWindow/txt_matchNum  Text: 1/6", 200);
                Assert.Equal("Text: Quick Matching", Shown(game, "MatchWindow/txt_tip"));
                // the server takes c2c_BattleLoaded for a robot only from the player that is its Parentid
                for (int id = 2; id <= 6; id++) game.Expect("User:Robot" + id + "(" + id + ") is prepared");
                game.Quit();
            }
        }

        [Fact]
        public void PrepareShowsBothSidesGlowsAsEachLoadsThenSweepAndCountdownStartTheBattle()
        {
            using (var server = Servers.Start(duration: 30))
            using (var game = Fight(server))
            {
                game.Screen("BatllePrepareWindow/PlayerHeadLineRight3/Text", 500);
                Assert.Equal("Text: Player10001", Shown(game, "PlayerHeadLineLeft1/Text"));
                Assert.Equal("Image: battle_avatar_head_2", Shown(game, "PlayerHeadLineLeft1/Image"));
                Assert.NotNull(Shown(game, "PlayerHeadLineLeft1/img_glow"));
                Assert.Matches("Text: Robot\\d", Shown(game, "PlayerHeadLineRight3/Text"));
                Assert.Matches("Image: battle_avatar_head_[12]", Shown(game, "PlayerHeadLineRight3/Image"));
                Assert.Contains(":Blue)", game.Output);     // the tint of each header comes from its faction
                Assert.Contains(":Red)", game.Output);
                for (int id = 1; id <= 6; id++) game.Expect("(" + id + ") is prepared");
                game.Expect("onReceive_s2c_BattleStart:time=30");
                // the countdown only comes once the travel camera has reached "done"
                foreach (string n in new[] { "3", "2", "1" }) game.Screen("text_countdown  Text: " + n, 300);
                game.Screen("ImageTimerBg/Text  Text: 00:2", 500);
                Assert.Equal("Text: 0 P", Shown(game, "ImageScoreBg/Text"));
                Assert.Null(Shown(game, "BatllePrepareWindow/PlayerHeadLineLeft1/Text"));
                game.Quit();
            }
        }

        [Fact]
        public void OverShowsTheServerResultAndOkLeadsToASecondMatch()
        {
            using (var server = Servers.Start(duration: 3))
            using (var game = Fight(server))
            {
                for (int match = 0; match < 2; match++)
                {
                    game.Expect("onReceive_s2c_BattleStart:time=3");
                    game.Screen("OverWindow/txt_right", 3000);
                    string local = game.Expect("比赛结果本地计算");
                    string served = game.Expect("比赛结果服务器端计算");
                    // the server's result is the mean of the reports, here the one report of this player
                    Assert.Equal(local.Substring(local.IndexOf("myside")), served.Substring(served.IndexOf("myside")));
                    var m = Regex.Match(served, "myside = (\\d+)  otherside = (\\d+)");
                    game.Send("frames 2", "screen");
                    game.Expect("IMGUI:");
                    game.Expect("OverWindow/btn_ok");
                    Assert.Equal("Text: " + m.Groups[1].Value + ".0%", Shown(game, "OverWindow/txt_left"));
                    Assert.Equal("Text: " + m.Groups[2].Value + ".0%", Shown(game, "OverWindow/txt_right"));
                    Assert.Contains(int.Parse(m.Groups[1].Value) > int.Parse(m.Groups[2].Value) ? "OverWindow/img_win" : "OverWindow/img_lose", game.Output);
                    game.Send("click btn_ok");
                    game.Screen("SelectRoleWindow/btn_fight", 200);
                    game.Send("click btn_fight");
                }
                game.Quit();
            }
        }
    }
}
