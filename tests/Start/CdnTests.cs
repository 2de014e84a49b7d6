/*
 * Covers the boot path with remote config on. A config URL at an unused local port makes the game
 * show a connection-failure dialog, where "确定" continues to role select and "取消" quits before the
 * loading window appears. Without that override, the config comes from the stub server and the
 * boot goes straight through.
 */
using Xunit;

namespace Tests.Start
{
    public class CdnTests
    {
        [Fact]
        public void UnansweredCdnAsks_OkBoots_CancelQuits()
        {
            // FreePort supplies a local port with no listener, so the config request gets no
            // answer.
            string dead = "cfgURL=http://127.0.0.1:" + StartRun.FreePort() + "/game_cdn/";
            using (var server = Servers.Start())
            {
                using (var game = GamePlayer.Game(server, "useRemote=true", dead))
                {
                    game.Screen("连接失败", 300);
                    game.Send("click 确定");
                    game.Screen("txt_name  Text: Player");
                    game.Quit();
                }
                using (var game = GamePlayer.Game(server, "useRemote=true", dead))
                {
                    game.Screen("连接失败", 300);
                    game.Send("click 取消", "frames 5");
                    game.Expect("退出客户端");
                    // LoadingWindow never showing in the output proves the quit came before
                    // loading.
                    Assert.DoesNotContain("LoadingWindow", game.Output);
                }
            }
        }

        [Fact]
        public void CdnAtTheGameServerBootsStraightOn()
        {
            using (var server = Servers.Start())
            using (var game = GamePlayer.Game(server, "useRemote=true"))
            {
                game.Screen("txt_name  Text: Player");
                Assert.DoesNotContain("连接失败", game.Output);
                game.Quit();
            }
        }
    }
}
