using System;
using System.IO;
using System.Linq;
using Assets.Target.App.Game.Modules;
using Assets.Target.Common.Controllers;
using CyneTra;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Robots
{
    public class ScratchTests
    {
        readonly ITestOutputHelper o;
        public ScratchTests(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Explore()
        {
            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(GamePlayer.RepositoryRoot());
            var log = new StringWriter();
            using (var server = Servers.Start(duration: 300, respawn: 1))
            {
                var player = new StandInPlayer(log);
                player.Start(typeof(global::Game).Assembly, new[] { "Game", "CyneTra.AdjustManuallyStarter" }, "useLua=false", "useRemote=false", "httpEndpoint=" + server.Endpoint, "cfgURL=" + server.CdnUrl);
                o.WriteLine("login " + player.Until("btn_fight", 3000));
                player.Run("click btn_fight");
                o.WriteLine("battle " + player.Until("ImageTimerBg/Text  Text: 0", 20000));
                var module = CyneTra.Module.FindModule<RobotControllerModule>();
                var robots = module.GetRobots();
                for (int f = 0; f < 400; f += 20)
                {
                    o.WriteLine("frame " + Time.frameCount + ": " + string.Join(" | ", robots.Select(r => r.GetName() + " " + r.GetRole().position + " " + r.GetRole().GetStateType() + " nav=" + Singleton<RoleController>.singleton.IsRoleNavigating(r.GetRole()) + " ammo=" + r.GetRole()[5])));
                    player.Frames(20);
                }
                player.Quit();
            }
            Directory.SetCurrentDirectory(cwd);
            o.WriteLine(string.Join("\n", log.ToString().Split('\n').Where(l => !l.Contains("Unable to open")).TakeLast(60)));
        }
    }
}
