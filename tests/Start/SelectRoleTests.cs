using Xunit;

namespace Tests.Start
{
    public class SelectRoleTests
    {
        [Fact]
        public void ShowsNameAndTrophiesAndTheBoothRoleThatTheSwitchChanges()
        {
            using (var server = Servers.Start())
            using (var game = GamePlayer.Game(server))
            {
                Assert.Contains("txt_trophy  Text: 0", StartRun.Screen(game, "txt_name  Text: Player10001"));
                // the booth's role (profession + 9527) as the engine menu's state window finds it
                game.Send("key F7", "frames 2", "click 状态", "frames 2", "type 1 9529");
                Assert.Contains("img_equip  Image: lipstick", StartRun.Screen(game, "状态:["));
                Assert.Contains("onHandleLoginResponse:sesion:10001[0]", game.Output);
                // The switch changes the role's ID from 9529 to 9528, so 9528 now shows the other
                // equipment image.
                game.Send("click btn_roleSwitch", "type 1 9528");
                Assert.Contains("img_equip  Image: ejector", StartRun.Screen(game, "状态:["));
                game.Send("type 1 9529");
                Assert.DoesNotContain("状态:[", StartRun.Screen(game, "field 1 (请输入角色ID): 9529"));
                game.Quit();
            }
        }

        [Fact]
        public void SupportAndFacebookButtonsAndEscapeAsksToQuit()
        {
            using (var server = Servers.Start())
            using (var game = GamePlayer.Game(server))
            {
                game.Screen("txt_name  Text: Player10001");
                game.Send("click btn_FAQ");
                game.Expect("Helpshift: show FAQs");
                game.Send("key F7", "frames 2", "click 测试", "frames 2", "click 显示角色展示面板所有按钮", "frames 2");
                game.Screen("btn_Feedback");
                game.Send("click btn_Feedback");
                game.Expect("Helpshift: show Conversation");
                game.Send("click btn_FacebookLogin");
                game.Expect("FB:doLoginFB end");
                game.Send("key Escape");
                game.Screen("Do you really want to leave?");
                // The five frames let the dialog close before the screen is checked for it.
                game.Send("click btn_negative", "frames 5");
                Assert.DoesNotContain("leave?", StartRun.Screen(game, "txt_name  Text: Player10001"));
                game.Send("key Escape");
                game.Screen("Do you really want to leave?");
                game.Send("click btn_positive", "frames 5");
                game.Expect("退出客户端");
            }
        }
    }
}
