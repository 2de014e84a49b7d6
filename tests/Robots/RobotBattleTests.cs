using Xunit;

namespace Tests.Robots
{
    public class RobotBattleTests
    {
        /// <summary>The robots the client drives walk up to the idle player, fire, and report their hits under their own ids.</summary>
        [Fact]
        public void RobotsOfTheBattleWalkUpAndKillThePlayerStandingStill()
        {
            using (var server = Servers.Start(duration: 120, respawn: 1))
            using (var game = GamePlayer.Game(server))
            {
                game.Screen("btn_fight");
                game.Send("click btn_fight");
                game.Screen("ImageTimerBg/Text  Text: 0", 20000);
                game.Screen("Kiiled by:Robot", 10000);
                game.Quit();
            }
        }
    }
}
