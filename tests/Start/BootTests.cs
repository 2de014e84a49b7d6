/*
 * Boots the game two ways and checks what a fresh start must produce. The first test runs the
 * player inside the test process so engine objects can be inspected. It checks that the data
 * tables are filled, that the lobby music loops, and that F7 and the menu buttons toggle the
 * engine window. It saves the working directory and synchronization context first and puts them
 * back in finally, so later tests in the same process start from them. The second test launches
 * the game normally and waits for the SDK starter's log lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UT_Config;
using UT_Data;
using Xunit;

namespace Tests.Start
{
    public class BootTests
    {
        // In process, through the player's API, so that the engine's state (the music) can be read.
        [Fact]
        public void BootLoadsTheTablesPlaysTheLobbyMusicAndF7OrTheButtonTogglesTheEngineMenu()
        {
            string cwd = Directory.GetCurrentDirectory();
            SynchronizationContext context = SynchronizationContext.Current;
            try
            {
                using (var server = Servers.Start())
                {
                    var player = Support.InProcess.World();
                    // Lua and remote config are off, and the HTTP endpoint and config URL both
                    // come from the stub server.
                    player.Start(typeof(Game).Assembly, "Game", "useLua=false", "useRemote=false", "httpEndpoint=" + server.Endpoint, "cfgURL=" + server.CdnUrl);
                    // The version text appearing within the 300 limit marks the end of the boot.
                    Assert.True(player.Until("ver:", 300));
                    player.Frames(2);
                    // Each of the nine tables must hold at least one row after the boot.
                    foreach (int count in new[] { Data.GetCount<DAsset>(), Data.GetCount<DSkill>(), Data.GetCount<DScene>(), Data.GetCount<DGrid>(), Data.GetCount<DColor>(),
                        Data.GetCount<DMotion>(), Data.GetCount<DProfession>(), Data.GetCount<DAmbient>(), Data.GetCount<DAudio>() })
                        Assert.True(count > 0);
                    // Some AudioSource must be playing main_bgm on loop.
                    Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.loop && a.clip.name == "main_bgm");

                    Assert.DoesNotContain("引擎窗体", PlayerScreen.Dump());
                    // Run followed by two frames matches Look's wait, so the click or key has been
                    // handled and drawn before Dump.
                    player.Run("key F7"); player.Frames(2);
                    Assert.Contains("引擎窗体", PlayerScreen.Dump());
                    player.Run("click 关闭窗口"); player.Frames(2);
                    Assert.DoesNotContain("引擎窗体", PlayerScreen.Dump());
                    player.Run("click 打开窗口"); player.Frames(2);
                    Assert.Contains("引擎窗体", PlayerScreen.Dump());
                    player.Run("key F7"); player.Frames(2);
                    Assert.DoesNotContain("引擎窗体", PlayerScreen.Dump());
                    player.Quit();
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        [Fact]
        public void AdjustStarterBesideGameStartsTheSdkAndLogsItsCallbacks()
        {
            using (var server = Servers.Start())
            using (var game = GamePlayer.Game(server))
            {
                // The SDK's session, attribution and start messages must each reach the output.
                game.Expect("[Adjust] Session tracked successfully!");
                game.Expect("[Adjust] Attribution changed!");
                game.Expect("Adjust start, SDK is enable");
                game.Quit();
            }
        }
    }
}
