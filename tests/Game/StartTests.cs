using Xunit;

namespace Tests.Game
{
    public class StartTests
    {
        [Fact]
        public void LoginShowsThePlayerNameAndTrophiesOnSelectRole()
        {
            using (var server = Servers.Start())
            using (var game = GamePlayer.Game(server))
            {
                game.Screen("txt_name  Text: Player");
                Assert.Contains("txt_trophy  Text: 0", game.Output);
                game.Quit();
            }
        }
    }
}
