using System;
using System.Collections.Generic;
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
        static void Pump(BattleRoomAgent agent, Func<bool> until, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until()) { Assert.True(DateTime.Now < end, "timed out"); agent.update(); Thread.Sleep(20); }
        }

        [Fact]
        public void GatesHoldUsersAndMessagesUntilTheUpdateAfterOpeningThenReplayThemAndSelfIsTheUserThatIsMe()
        {
            using (var server = Servers.Start(wait: 0.2f))
            {
                var agent = BattleRoomAgent.singleton;
                agent.Config.ConnectionConfig.Host = "127.0.0.1";
                agent.Config.ConnectionConfig.Port = server.BattlePort;
                agent.Config.ConnectionConfig.Zone = server.Options.Zone;
                agent.Config.Model = 3;
                agent.Session.PlayerName = "777";
                var users = new List<(MMO_User user, EntityChangedEventType type)>();
                var loaded = new List<int>();
                agent.addEntityHandler<MMO_User>((m, t) => users.Add(((MMO_User)m, t)));
                agent.addMessageHandler<c2c_BattleLoaded>(m => loaded.Add(((c2c_BattleLoaded)m).getPlayerid()));
                try
                {
                    agent.join();
                    Pump(agent, () => agent.IsConnected && agent.UserCount == 6);
                    Assert.True(agent.PlayerSelf.IsMine);
                    Assert.Equal("Player777", agent.PlayerSelf.DisplayName);
                    RequestHelper.LoadedBattle(agent.PlayerSelf.getId());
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

                    agent.BlockEntityEvent = false;
                    agent.update();
                    Assert.Equal(6, users.Count);       // every mirrored user replayed as Added
                    Assert.All(users, u => Assert.Equal(EntityChangedEventType.Added, u.type));

                    // with the gate open, robots' loaded messages from their owner come straight through
                    foreach (var u in agent.GetAllUsers()) if (u.getParentid() == agent.PlayerSelf.getId()) RequestHelper.LoadedBattle(u.getId());
                    Pump(agent, () => loaded.Count == 6);
                    agent.leave();
                    Assert.Null(agent.PlayerSelf);
                    Assert.Equal(0, agent.UserCount);
                }
                finally { agent.leave(); }
            }
        }
    }
}
