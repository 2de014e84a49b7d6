using System.Collections.Generic;
using System.IO;
using CyneTra;
using UnityEngine;
using UT_Action;
using Xunit;

namespace Tests.Library
{
    /// <summary>Map.Locate over data/Config (map_001: a ground islet and a platform reached by jump 1; transpoint 1 to map_002).</summary>
    public class MapRoutingTests
    {
        static bool loaded;
        /// <summary>A fresh world; the engine stand-in finds data/ from the working directory, which must be the repository.</summary>
        internal static StandInPlayer World(TextWriter output = null)
        {
            return Support.InProcess.World(output);
        }
        /// <summary>A fresh world and the map tables, loaded once (as GameModule.OnLoad does).</summary>
        internal static StandInPlayer Player()
        {
            StandInPlayer player = World();
            if (loaded) return player;
            loaded = true;
            Resource.isPersistent = true;
            UT_Config.Data.Register();
            UT_Config.Data.Load<UT_Data.DGrid, UT_Config.XmlConfig>();
            UT_Config.Data.Load<UT_Data.DJump, UT_Config.XmlConfig>();
            UT_Config.Data.Load<UT_Data.DTranspoint, UT_Config.XmlConfig>();
            UT_Config.Data.Load<UT_Data.DScene, UT_Config.XmlConfig>();
            return player;
        }
        /// <summary>Runs frames with the asset loader and the agent manager, as AppBase does, until the agent's queue is done.</summary>
        internal static int Run(StandInPlayer player, Agent agent, int max = 1000)
        {
            int n = 0;
            do { player.Frames(1); AssetLoader.Resolve(); Singleton<Manager<Agent>>.singleton.Update(Time.deltaTime); n++; } while (agent.GetRunAction<TAction>() != null && n < max);
            return n;
        }

        [Fact]
        public void LocateWalksJumpsAndSwitchesMaps()
        {
            StandInPlayer player = Player();
            Map map = Map.Create(1);
            List<TAction> route = map.Locate(10f, 5f, 5f, 40f, 35f, 1, true);
            Assert.Equal(new[] { typeof(TPath), typeof(TJumpTo), typeof(TPath) }, route.ConvertAll(a => a.GetType()).ToArray());

            Agent agent = Agent.CreateEmpty("walker", null, true);
            agent.PostAction(route.ToArray());
            Assert.InRange(Run(player, agent), 100, 999);
            Assert.True(Vector2.Distance(new Vector2(40f, 35f), agent.position) < 0.01f, agent.position.ToString());

            // Same islet: one walk around the wall at x=17.
            route = map.Locate(10f, 10f, 15f, 25f, 15f, 1, true);
            Assert.Single(route);
            Assert.IsType<TPath>(route[0]);

            // The platform back to map 2: down by jump 2, walk to transpoint 1, switch, walk on map_002.
            route = map.Locate(10f, 40f, 35f, 15f, 3f, 2, true);
            Assert.Equal(new[] { typeof(TPath), typeof(TJumpTo), typeof(TPath), typeof(TSwitch), typeof(TPath) }, route.ConvertAll(a => a.GetType()).ToArray());
            Assert.Equal(1, ((TSwitch)route[3]).mapFrom);
            agent.Destroy();
        }

        [Fact]
        public void ExtraJumpsAfterTheLandingStopAtACycleOfThreeIslets()
        {
            Player();
            // map_001 again under id 91, with jump 1 (ground 1 to platform 2), then a jump to a third islet 3 and from there
            // back to the ground next to jump 1.
            var grid = new UT_Data.DGrid { id = 91, name = "map_001", width = 46, height = 40 };
            var up = new UT_Data.DJump { id = 91, map = 91, xFrom = 38, zFrom = 28, xTo = 38, zTo = 34 };
            var toThird = new UT_Data.DJump { id = 92, map = 91, xFrom = 39, zFrom = 35, xTo = 40, zTo = 36 };
            var toGround = new UT_Data.DJump { id = 93, map = 91, xFrom = 40, zFrom = 37, xTo = 38, zTo = 29 };
            List<UT_Config.Data> grids = UT_Config.Data.GetAll(typeof(UT_Data.DGrid)), jumps = UT_Config.Data.GetAll(typeof(UT_Data.DJump));
            grids.Add(grid);
            jumps.AddRange(new[] { up, toThird, toGround });
            try
            {
                Map map = Map.Create(91);
                toThird.fromID = 2; toThird.toID = 3;
                toGround.fromID = 3; toGround.toID = 1;
                var locate = System.Threading.Tasks.Task.Run(() => map.Locate(10f, 5f, 5f, 40f, 35f, 91, true));
                Assert.True(locate.Wait(5000));
                Assert.Equal(new[] { typeof(TPath), typeof(TJumpTo), typeof(TJumpTo), typeof(TJumpTo) }, locate.Result.ConvertAll(a => a.GetType()).ToArray());
            }
            finally
            {
                grids.Remove(grid);
                jumps.RemoveAll(d => d == up || d == toThird || d == toGround);
                Map.Destroy(91);
            }
        }
    }
}
