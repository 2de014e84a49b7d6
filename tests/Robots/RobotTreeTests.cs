/*
 * Drives the robot AI of a battle run in this process. RobotBattle logs in, starts a fight against
 * a local server and hands tests either the module's own robots or a fresh AIPlayer whose tree
 * advances only through Tick. The xUnit class fixture builds one RobotBattle for all tests in
 * RobotTreeTests, so tests begin with Take, which stops every robot, or set the robots up
 * themselves, and tests that change shared state put it back. Seeding UnityEngine.Random just
 * before an agent tick fixes the value the tree's Random() reads, and Seed searches for a seed
 * whose first draw lands on the wanted side of a limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Target.App.Game.Modules;
using Assets.Target.Common.Controllers;
using CyneTra;
using UnityEngine;
using UT_State;
using Xunit;

namespace Tests.Robots
{
    /// <summary>A battle of the game run in this process (login, fight, robots filled by the server), shared by the tests below.</summary>
    public sealed class RobotBattle : IDisposable
    {
        readonly GameServerStub.GameServer server;
        /// <summary>
        /// Captured at construction and put back by Dispose, so whatever runs after this battle
        /// starts from the same working directory and synchronization context.
        /// </summary>
        readonly string cwd = Directory.GetCurrentDirectory();
        readonly System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
        public readonly StringWriter Log = new StringWriter();
        public readonly StandInPlayer Player;
        public readonly RobotControllerModule Module;

        public RobotBattle()
        {
            server = Servers.Start(duration: 600, respawn: 1);
            Player = Support.InProcess.World(Log);
            // The game reaches the local server only through the httpEndpoint and cfgURL arguments
            // taken from it.
            Player.Start(typeof(global::Game).Assembly, new[] { "Game", "CyneTra.AdjustManuallyStarter" }, "useLua=false", "useRemote=false",
                "httpEndpoint=" + server.Endpoint, "cfgURL=" + server.CdnUrl);
            // Until gives false once its limit passes, and the assert then prints everything the
            // game has logged so far.
            Assert.True(Player.Until("btn_fight", 3000), Log.ToString());
            Player.Run("click btn_fight");
            Assert.True(Player.Until("ImageTimerBg/Text  Text: 0", 20000), Log.ToString());
            Module = CyneTra.Module.FindModule<RobotControllerModule>();
        }

        public static RoleController Roles { get { return Singleton<RoleController>.singleton; } }

        /// <summary>Stops every robot of the module and gives a living robot (the first from i on) a new agent on tree, ticked only by Tick.</summary>
        public AIPlayer Take(int i, string tree = "NewNoneStopRunning")
        {
            List<AIPlayer> robots = Module.GetRobots();
            // Every robot is disabled and its role reset first, so none of the module's own agents
            // drives a role while the new agent runs.
            robots.ForEach(r => { r.Enabled = false; Roles.ResetRole(r.GetRole()); });
            Player.Frames(30);
            // Skip(i).Concat(robots) tries the robots from i to the end and then the whole list:
            // with 5 robots and i = 3 the order is 3, 4, 0, 1, 2, 3, 4. Roles that are dying or
            // being born are passed over, and First throws InvalidOperationException when none is
            // left.
            Role role = robots.Skip(i).Concat(robots).Select(r => r.GetRole()).First(r => !r.IsState<TDeathState>() && !r.IsState<TBornState>());
            var bot = new AIPlayer(role.property.mmo_user, tree);
            Assert.True(bot.Load());
            // The low-on-ammo test sets role[5] to 0 and relies on the next Take to fill it from
            // role[7] again.
            role[5] = role[7];
            return bot;
        }

        /// <summary>One frame, then one tick of the agent; seed, when given, is drawn from by the tree's Random() first.</summary>
        public void Tick(AIPlayer bot, int seed = -1)
        {
            Player.Frames(1);
            // The seed is set after the frame and just before Update, so nothing the frame draws
            // can move the value the tree reads.
            if (seed >= 0) UnityEngine.Random.InitState(seed);
            bot.Update(0.02f);
        }

        /// <summary>Ticks the agent through the walk it starts; whether the robot fired on the way.</summary>
        public bool Walk(AIPlayer bot)
        {
            Role role = bot.GetRole();
            bool fired = false;
            Tick(bot);
            // The first tick must start a walk; a tree that starts none fails here instead of
            // returning false.
            Assert.True(Roles.IsRoleNavigating(role));
            // Capped at 100 ticks. fired stays true once any tick has left the role in
            // TSkillState, so a shot anywhere on the way counts.
            for (int i = 0; i < 100 && Roles.IsRoleNavigating(role) && !Roles.IsRoleNavigatingStoped(role); i++)
            {
                Tick(bot);
                fired |= role.IsState<TSkillState>();
            }
            return fired;
        }

        /// <summary>A seed whose first Random() is on the wanted side of the limit.</summary>
        public static int Seed(Func<float, bool> wanted)
        {
            // Tries seeds 0, 1, 2 and so on, and never returns if no first Range(0f, 1f) satisfies
            // wanted; it leaves Random seeded, which the next seeded Tick overrides.
            for (int s = 0; ; s++)
            {
                UnityEngine.Random.InitState(s);
                if (wanted(UnityEngine.Random.Range(0f, 1f))) return s;
            }
        }

        /// <summary>Puts the robot at (x,z) facing forward, with enemy (when given) at the offset from it, every other enemy far off.</summary>
        public Role Place(Role role, float x, float z, Vector2 forward, Vector2? enemyAt = null)
        {
            role.MoveTo(new Vector2(x, z));
            role.Forward(forward);
            Role enemy = null;
            // Only the first enemy that is alive and not being born goes to the offset. Every
            // other enemy, dead ones included, goes to the corner away from the robot: at (5.5,
            // 25.5), x < 20 and z >= 15 give (37.5, 2.5).
            foreach (Role r in Agent.FindAgents<Role>(r => role.IsEnemy(r)))
            {
                if (enemy == null && enemyAt.HasValue && !r.IsState<TDeathState>() && !r.IsState<TBornState>())
                    (enemy = r).MoveTo(new Vector2(x, z) + enemyAt.Value);
                else
                    r.MoveTo(new Vector2(x < 20 ? 37.5f : 2.5f, z < 15 ? 27.5f : 2.5f));
            }
            // Null when enemyAt is not given or no enemy qualified.
            return enemy;
        }

        public void Dispose()
        {
            Player.Quit();
            server.Dispose();
            Directory.SetCurrentDirectory(cwd);
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
        }
    }

    public class RobotTreeTests : IClassFixture<RobotBattle>
    {
        readonly RobotBattle battle;
        public RobotTreeTests(RobotBattle battle) { this.battle = battle; }

        [Fact]
        public void EnabledRobotsWalkAndTheServerCreditsThePaintTheyReportUnderTheirIds()
        {
            List<AIPlayer> robots = battle.Module.GetRobots();
            robots.ForEach(r => r.Enabled = true);
            var start = robots.ToDictionary(r => r, r => r.GetRole().position);
            var score = robots.ToDictionary(r => r, r => r.GetRole().property.mmo_user.getScore());
            // Frames run until every robot has both left its start and raised its score, or 3000
            // frames have passed; the second assert names any robot whose score did not rise.
            for (int i = 0; i < 3000 && robots.Any(r => r.GetRole().position == start[r] || r.GetRole().property.mmo_user.getScore() == score[r]); i++)
                battle.Player.Frames(1);
            Assert.All(robots, r => Assert.NotEqual(start[r], r.GetRole().position));
            Assert.All(robots, r => Assert.True(r.GetRole().property.mmo_user.getScore() > score[r], r.GetName()));
        }

        [Fact]
        public void DeadRobotResetsItsWalkAndWaitsThirtyFramesBeforeActingAgain()
        {
            AIPlayer bot = battle.Take(0);
            bot._set_SearchEnemyRange(0);
            Role role = bot.GetRole();
            battle.Tick(bot);
            Assert.True(RobotBattle.Roles.IsRoleNavigating(role));

            // The walk it was on ends with its death; the next tick takes the dead branch: reset, then 30 frames of waiting.
            role.SwitchState<TDeathState>();
            battle.Tick(bot);
            battle.Tick(bot);
            Assert.False(RobotBattle.Roles.IsRoleNavigating(role));
            // A new walk one unit to the right is started by hand, and the loop counts the ticks
            // until the tree ends it. The cap of 100 makes a tree that never ends it fail the
            // check for 30 instead of hanging.
            RobotBattle.Roles.NavigateRoleToWithAction(role, role.position + new Vector2(1, 0), 0);
            int frames = 0;
            while (RobotBattle.Roles.IsRoleNavigating(role) && frames < 100)
            {
                battle.Tick(bot);
                frames++;
            }
            Assert.Equal(30, frames);
            // Takes the role out of TDeathState into TBornState at the same spot, so the shared
            // battle does not keep this robot dead.
            role.SwitchState<TBornState>(role.position.x, role.position.y, 0f, 1f);
        }

        [Fact]
        public void StoppedRobotFacesANearEnemyAndFiresAtItOnlyWhenItsRandomPassesTheAnd()
        {
            AIPlayer bot = battle.Take(1);
            Role role = bot.GetRole();
            Role enemy = battle.Place(role, 5.5f, 25.5f, new Vector2(0, -1), new Vector2(3, 0));
            // With a first draw of 0.4 or less the robot keeps facing (0, -1) although the enemy
            // is 3 to its right; only above 0.4 does it turn and fire.
            battle.Tick(bot, RobotBattle.Seed(r => r <= 0.4f));
            Assert.True(role.forward.y < -0.9f, "turned to " + role.forward);

            // This round reuses role and enemy from the first one, so it relies on Take(1) and
            // Place picking the same robot and the same enemy again.
            bot = battle.Take(1);
            battle.Place(role, 5.5f, 25.5f, new Vector2(0, -1), new Vector2(3, 0));
            battle.Tick(bot, RobotBattle.Seed(r => r > 0.4f));
            Assert.True(role.forward.x > 0.9f, "turned to " + role.forward);
            Assert.True(role.IsState<TSkillState>());
            Assert.True(RobotBattle.Roles.IsRoleNavigating(role));
            for (int i = 0; i < 100 && RobotBattle.Roles.IsRoleNavigating(role) && !RobotBattle.Roles.IsRoleNavigatingStoped(role); i++)
                battle.Tick(bot);
            // The walk must end within 1 unit of the enemy, which was placed at (8.5, 25.5).
            Assert.True((role.position - enemy.position).magnitude < 1f, "stopped at " + role.position + ", enemy at " + enemy.position);
        }

        [Fact]
        public void RobotLowOnAmmoSneaksToItsOwnGroundWithoutFiring()
        {
            AIPlayer bot = battle.Take(2);
            bot._set_SearchEnemyRange(0);
            Role role = bot.GetRole();
            battle.Place(role, 30.5f, 20.5f, new Vector2(1, 0));
            var paint = CyneTra.Module.FindModule<PaintManagerModule>();
            byte level = RobotBattle.Roles.GetRoleProfession(role).brushLevel;
            // A radius-5 circle of enemy paint around the robot and one own-faction cell 2 to its
            // right make the ground under it read -1. With role[5] at 0, the walk must fire no
            // shot and end on its own ground (1).
            paint.PaintCircle(role.position, 5, level, role.GetEnemyFaction());
            paint.Paint(role.position + new Vector2(2, 0), role.GetFaction(), level);
            Assert.Equal(-1, (int)role.GetFactionFactorOnGround());

            role[5] = 0;
            Assert.False(battle.Walk(bot));
            Assert.Equal(1, (int)role.GetFactionFactorOnGround());

            // With a full magazine on the same ground it fires as it goes.
            bot = battle.Take(2);
            bot._set_SearchEnemyRange(0);
            battle.Place(role, 30.5f, 20.5f, new Vector2(1, 0));
            // Repainting the circle also covers the own cell 2 away, and Take has filled role[5]
            // from role[7] again, so this walk must fire.
            paint.PaintCircle(role.position, 5, level, role.GetEnemyFaction());
            Assert.True(battle.Walk(bot));
        }

        [Fact]
        public void RobotStillMovingWithNoWalkTurnsOffTheBlockedCellAndStops()
        {
            AIPlayer bot = battle.Take(3);
            bot._set_SearchEnemyRange(0);
            Role role = bot.GetRole();
            battle.Place(role, 17.5f, 15.5f, new Vector2(0, 1));
            // Forcing TMoveState toward the blocked cell at (17.5, 16.5) gives a robot that moves
            // with no walk. One tick must turn it until the point 1.2 ahead is free while it still
            // faces mostly forward (y > 0.5), and then leave it idle and not navigating.
            role.SwitchState<TMoveState>(new Vector2(0, 1));
            Assert.True(Map.current.IsBlock(17.5f, 16.5f));
            battle.Tick(bot);
            Vector2 ahead = role.position + role.forward * 1.2f;
            Assert.False(Map.current.IsBlock(ahead.x, ahead.y), "turned to " + role.forward);
            Assert.True(role.forward.y > 0.5f, "turned to " + role.forward);
            Assert.True(role.IsState<TIdleState>());
            Assert.False(RobotBattle.Roles.IsRoleNavigating(role));

            // The free tile around it nearest its forward is the one ahead and to the right.
            battle.Place(role, 17.5f, 15.5f, new Vector2(1, 1).normalized);
            Assert.Equal(new Vector2(1, 1), RobotBattle.Roles.GetNoneBlockPosAround(role, 0, 1));
        }

        [Fact]
        public void NoneStopRunningReachesItsPaintSubtreeAndPicksItsChildByWeight()
        {
            // stMoveToPlayerAndPaint: weights 1/3/9 over walks to an enemy 6-10, 3-6 and 1-5 away; the enemy is 4 away.
            foreach (var (seed, walks) in new[] { (RobotBattle.Seed(r => r < 0.07f), false), (RobotBattle.Seed(r => r > 0.09f && r < 0.3f), true) })
            {
                // Weights 1/3/9 put the bounds at 1/13 ≈ 0.077 and 4/13 ≈ 0.308. The first seed
                // draws below 0.07, which picks the 6-10 walk that an enemy 4 away does not fit.
                // The second draws between 0.09 and 0.3, which picks the 3-6 walk that it fits.
                AIPlayer bot = battle.Take(4, "NoneStopRunning");
                Role role = bot.GetRole();
                battle.Place(role, 5.5f, 5.5f, new Vector2(0, 1), new Vector2(4, 0));
                // Ticks 1 to 9 must start no walk. The tenth must turn the robot toward the enemy
                // at (9.5, 5.5) and walk only for the second seed. Every tick reseeds, so each
                // tick reads the same draw.
                for (int i = 1; i < 10; i++)
                {
                    battle.Tick(bot, seed);
                    Assert.False(RobotBattle.Roles.IsRoleNavigating(role));
                }
                battle.Tick(bot, seed);
                Assert.True(role.forward.x > 0.9f, "turned to " + role.forward);
                Assert.Equal(walks, RobotBattle.Roles.IsRoleNavigating(role));
            }
        }

        [Fact]
        public void RobotStoppedInTheRobotWindowStandsStillAndWalksAgainWhenActivated()
        {
            List<AIPlayer> robots = battle.Module.GetRobots();
            // Only robots[0] acts. The loop waits up to 3000 frames until it is both navigating
            // and in TMoveState, so the stop button is pressed in the middle of a walk.
            robots.ForEach(r => { r.Enabled = r == robots[0]; r.GetRole()[5] = r.GetRole()[7]; });
            Role role = robots[0].GetRole();
            for (int i = 0; i < 3000 && !(RobotBattle.Roles.IsRoleNavigating(role) && role.IsState<TMoveState>()); i++)
                battle.Player.Frames(1);
            Assert.True(role.IsState<TMoveState>());

            // Buttons are clicked by their on-screen labels, and two frames run after each click
            // before the screen is read or clicked again.
            battle.Player.Run("click 打开窗口");
            battle.Player.Frames(2);
            battle.Player.Run("click 机器人");
            battle.Player.Frames(2);
            try
            {
                // After the stop button the robot must be disabled, and 30 frames later its role
                // must not have moved or be in TMoveState. The activate button must enable it
                // again and move it within 300 frames.
                Assert.True(PlayerScreen.Contains("label: " + robots[0].GetName()), PlayerScreen.Dump());
                battle.Player.Run("click 停止");
                battle.Player.Frames(2);
                Assert.False(robots[0].Enabled);
                Vector2 at = role.position;
                battle.Player.Frames(30);
                Assert.Equal(at, role.position);
                Assert.False(role.IsState<TMoveState>());

                battle.Player.Run("click 激活");
                for (int i = 0; i < 300 && role.position == at; i++)
                    battle.Player.Frames(1);
                Assert.True(robots[0].Enabled);
                Assert.NotEqual(at, role.position);
            }
            finally
            {
                // The finally closes both windows even when an assert fails, so the shared
                // battle's screen is not left open for other tests. The check after it confirms
                // the 机器人状态 text is gone.
                battle.Player.Run("click 关闭窗口");
                battle.Player.Frames(2);
                battle.Player.Run("click 关闭");
                battle.Player.Frames(2);
            }
            Assert.False(PlayerScreen.Contains("机器人状态"), PlayerScreen.Dump());
        }
    }
}
