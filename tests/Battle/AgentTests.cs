/*
 * Tests the battle room agent against an in-process game server, calling update by hand instead of
 * running a frame loop. Pump and Run are the two drivers: Pump calls update every 20 ms until a
 * condition holds, and Run counts the OnConnected and OnDisconnected callbacks over a fixed number
 * of frames. Agent hands back the one shared singleton, so each test reconfigures it and calls
 * leave in a finally block; the next test then starts from an empty, disconnected agent. The tests
 * cover the entity and message gates, PlayerSelf, the user map and the connect, login and join
 * chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.chameleon.moba.data;
using com.chameleon.moba.entitys;
using com.chameleon.network;
using Xunit;

namespace Tests.Battle
{
    /// <summary>BattleRoomAgent in-process against the GameServer: its gates, PlayerSelf and the clearing on leave.</summary>
    public class AgentTests
    {
        /// <summary>
        /// Fails the test instead of hanging. With the default 20 seconds and a 20 ms sleep, it
        /// makes about a thousand update calls before the deadline assertion trips. The condition
        /// is checked before each update, so a condition that already holds costs no update at all.
        /// </summary>
        static void Pump(BattleRoomAgent agent, Func<bool> until, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until()) { Assert.True(DateTime.Now < end, "timed out"); agent.update(); Thread.Sleep(20); }
        }

        /// <summary>
        /// A port of 0 and a null zone both mean "use the server's own". Callers pass a port only
        /// to aim at a stopped server, and a zone only to force a refused login.
        /// </summary>
        static BattleRoomAgent Agent(GameServerStub.GameServer server, int port = 0, string zone = null)
        {
            // This is a static singleton, so settings from an earlier test stay in place until
            // they are overwritten here.
            var agent = BattleRoomAgent.singleton;
            agent.Config.ConnectionConfig.Host = "127.0.0.1";
            agent.Config.ConnectionConfig.Port = port != 0 ? port : server.BattlePort;
            agent.Config.ConnectionConfig.Zone = zone ?? server.Options.Zone;
            agent.Config.Model = 3;
            agent.Session.PlayerName = "777";
            return agent;
        }

        [Fact]
        public void GatesHoldUsersAndMessagesUntilTheUpdateAfterOpeningThenReplayThemAndSelfIsTheUserThatIsMe()
        {
            using (var server = Servers.Start(wait: 0.2f))
            {
                var agent = Agent(server);
                var users = new List<(MMO_User user, EntityChangedEventType type)>();
                var loaded = new List<int>();
                agent.addEntityHandler<MMO_User>((m, t) => users.Add(((MMO_User)m, t)));
                agent.addMessageHandler<c2c_BattleLoaded>(m => loaded.Add(((c2c_BattleLoaded)m).getPlayerid()));
                try
                {
                    agent.join();
                    // PlayerSelf is checked only after all six users are mirrored.
                    Pump(agent, () => agent.IsConnected && agent.UserCount == 6);
                    Assert.True(agent.PlayerSelf.IsMine);
                    Assert.Equal("Player777", agent.PlayerSelf.DisplayName);
                    RequestHelper.LoadedBattle(agent.PlayerSelf.getId());
                    // The sleep and update give the server's echo of this c2c_BattleLoaded time to
                    // arrive. The empty lists below then show that the gate held the message, not
                    // that it had not yet been received.
                    Thread.Sleep(300);
                    agent.update();
                    Assert.Empty(users);    // both gates are shut after join
                    Assert.Empty(loaded);

                    agent.BlockMessageEvent = false;
                    Assert.True(agent.BlockMessageEvent);   // opens only at the next update
                    agent.update();
                    Assert.False(agent.BlockMessageEvent);
                    Assert.Equal(new[] { agent.PlayerSelf.getId() }, loaded);   // held messages replayed
                    Assert.Empty(users);

                    // The entity gate is opened on its own. The update that opened the message
                    // gate left users empty, so each gate releases only its own backlog.
                    agent.BlockEntityEvent = false;
                    agent.update();
                    Assert.Equal(6, users.Count);       // every mirrored user replayed as Added
                    Assert.All(users, u => Assert.Equal(EntityChangedEventType.Added, u.type));

                    // with the gate open, robots' loaded messages from their owner come straight through
                    foreach (var u in agent.GetAllUsers()) if (u.getParentid() == agent.PlayerSelf.getId()) RequestHelper.LoadedBattle(u.getId());
                    // The count includes the self message replayed above plus those sent for the
                    // robots, delivered with no gate in between.
                    Pump(agent, () => loaded.Count == 6);
                    // leave clears the mirrored state at once: PlayerSelf becomes null and the map
                    // empties with no further update.
                    agent.leave();
                    Assert.Null(agent.PlayerSelf);
                    Assert.Equal(0, agent.UserCount);
                }
                finally { agent.leave(); }
            }
        }

        [Fact]
        public void TheUserMapTakesChangesInPlaceAndDropsLeaversWhileSelfStaysTheUserThatIsMe()
        {
            using (var server = Servers.Start(wait: 1))
            {
                var agent = Agent(server);
                var events = new List<(MMO_User user, EntityChangedEventType type)>();
                bool started = false;
                agent.addEntityHandler<MMO_User>((m, t) => events.Add(((MMO_User)m, t)));
                agent.addMessageHandler<s2c_BattleStart>(m => started = true);
                try
                {
                    // Both gates are opened before any other user arrives, so each later entity
                    // event is delivered at the update that receives it.
                    agent.join();
                    Pump(agent, () => agent.IsConnected);
                    agent.BlockEntityEvent = false;
                    agent.BlockMessageEvent = false;
                    using (var rival = new RawUser(server, "Rival"))
                    {
                        rival.LoadWithRobots("Player");
                        Pump(agent, () => agent.UserCount == 6);
                        MMO_User self = agent.PlayerSelf;
                        // PlayerSelf is the very object passed to the Added handler for the user
                        // that is mine.
                        Assert.Same(self, events.Single(e => e.user.IsMine).user);
                        // With the rival already loaded, loading self and self's own robots lets
                        // the server start the battle.
                        foreach (var u in agent.GetAllUsers()) if (u == self || u.getParentid() == self.getId()) RequestHelper.LoadedBattle(u.getId());
                        Pump(agent, () => started);

                        // a user variable change updates the same entry and is reported as Changed
                        events.Clear();
                        // The request goes through the server and returns as a user variable
                        // update. With GroundModify 7, the test expects one Changed event for
                        // self, getPower on the same object reading 7, and the count staying at
                        // six.
                        var power = new c2s_AddPower();
                        power.setPlayerid(self.getId()); power.setTargetType(0); power.setGroundModify(7); power.setSkillid(1201);
                        agent.sendRequest(power);
                        Pump(agent, () => events.Count > 0);
                        Assert.Equal((self, EntityChangedEventType.Changed), events.Single());
                        Assert.Equal(7, self.getPower());
                        Assert.Equal(6, agent.UserCount);

                        // a user that leaves (with the robots it drove) is Removed from the map; self stays
                        events.Clear();
                        // The list is taken before Dispose, while the rival and its robots are
                        // still in the map, so it holds the objects that must later be Removed.
                        var gone = agent.GetAllUsers().Where(u => u.DisplayName == "Rival" || rival.Robots.Contains(u.getId())).ToList();
                        rival.Dispose();
                        // For example, if gone holds three users, the wait ends when the map is
                        // down to 6 - 3 = 3.
                        Pump(agent, () => agent.UserCount == 6 - gone.Count);
                        Assert.Equal(gone.Count, events.Count);
                        Assert.All(events, e => Assert.Equal(EntityChangedEventType.Removed, e.type));
                        // Ids are sorted on both sides because the test does not fix the order of
                        // the Removed events.
                        Assert.Equal(gone.Select(u => u.getId()).OrderBy(i => i), events.Select(e => e.user.getId()).OrderBy(i => i));
                        Assert.DoesNotContain(agent.GetAllUsers(), u => gone.Contains(u));
                        Assert.Same(self, agent.PlayerSelf);
                    }
                }
                finally { agent.leave(); }
            }
        }

        // The connection chain: transport Connected -> login, Logined -> join room, Joined -> OnConnected;
        // falling back to None at any stage -> OnDisconnected.
        static (int connected, int disconnected) Run(BattleRoomAgent agent, Action afterJoin = null, int frames = 100)
        {
            int connected = 0, disconnected = 0;
            agent.OnConnected = () => connected += agent.IsConnected ? 1 : 100;    // counts 100 when raised before all three hold
            agent.OnDisconnected = () => disconnected++;
            // The finally block clears both callbacks and leaves, so the shared singleton carries
            // no handlers or connection into the next test.
            try
            {
                agent.join();
                // The loop stops at the first disconnect or after the given number of frames (100
                // × 20 ms, about 2 s, by default). afterJoin runs once, on the first frame after
                // OnConnected has fired, and is then cleared.
                for (int i = 0; i < frames && disconnected == 0; i++) { agent.update(); Thread.Sleep(20); if (connected > 0 && afterJoin != null) { afterJoin(); afterJoin = null; } }
                return (connected, disconnected);
            }
            finally { agent.OnConnected = null; agent.OnDisconnected = null; agent.leave(); }
        }

        [Fact]
        public void ConnectLoginAndJoinRaiseOnConnectedOnceOnlyWhenAllThreeHold()
        {
            using (var server = Servers.Start(wait: 60))
            {
                var agent = Agent(server);
                // A result of (1, 0) means OnConnected fired exactly once with IsConnected already
                // true, and no disconnect came within the frames.
                Assert.Equal((1, 0), Run(agent));
            }
        }

        [Fact]
        public void ARefusedConnectionRaisesOnDisconnected()
        {
            using (var server = Servers.Start())
            {
                // The port is read before Stop, so the agent aims at a port that nothing listens
                // on.
                int port = server.BattlePort;
                server.Stop();
                Assert.Equal((0, 1), Run(Agent(server, port)));
            }
        }

        /// <summary>
        /// An unknown zone lets the transport connect but fails the login. The chain then falls
        /// back and OnDisconnected fires with no OnConnected.
        /// </summary>
        [Fact]
        public void ARefusedLoginRaisesOnDisconnected()
        {
            using (var server = Servers.Start())
                Assert.Equal((0, 1), Run(Agent(server, zone: "NoSuchZone")));
        }

        [Fact]
        public void TheServerDroppingAJoinedAgentRaisesOnDisconnected()
        {
            using (var server = Servers.Start(wait: 60))
            {
                var agent = Agent(server);
                // The server is stopped once the agent has joined, and the 200 frames give the
                // drop time to be noticed. Only one connect is required; the disconnect count just
                // has to be positive.
                var (connected, disconnected) = Run(agent, () => server.Stop(), 200);
                Assert.Equal(1, connected);
                Assert.True(disconnected > 0);
            }
        }
    }
}
