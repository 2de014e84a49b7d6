/*
 * Starts the game inside the test process, with no server, and tests map path search, the fallback
 * window for a missing bundle, the engine menu, audio stopping and scene teardown. Lua and remote
 * loading are off, and both URLs point to port 9 on the local host. Each test calls Start and
 * quits the player in a finally block, so no world is left behind for the next test.
 * NoBundleModule exposes its window so the fallback can be inspected.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Target.App.Game.Modules;
using CyneTra;
using UnityEngine;
using UT_Data;
using Xunit;

namespace Tests.Core
{
    /// <summary>A module of this test whose window has no bundle (prefab/windows/nobundlewindow).</summary>
    [CyneTra.Window(typeof(CyneTra.Window), true)]
    public class NoBundleModule : CyneTra.Module { public Window Window { get { return m_window; } } }

    /// <summary>Game started in this process with no server (its tables, asset loader, agent roots and modules), then the jobs of issues 3 and 4 that rest on them.</summary>
    public class CoreTests
    {
        static StandInPlayer Start(TextWriter log = null)
        {
            StandInPlayer player = Support.InProcess.World(log);
            player.Start(typeof(Game).Assembly, "Game", "useLua=false", "useRemote=false", "cfgURL=http://127.0.0.1:9/", "httpEndpoint=http://127.0.0.1:9/www/json.php");
            // Two frames are run so that code running in the first updates has executed before a
            // test reads tables or modules.
            player.Frames(2);
            return player;
        }

        [Fact]
        public void SearchPathGoesAroundTheWallAndFindsNoneWhenTheGoalIsWalledOff()
        {
            StandInPlayer player = Start();
            try
            {
                // map_002 (20 x 12): a wall at x=10 for z=4..7.
                Map map = Map.Create(2);
                // The straight line from (8.5, 5.5) to (12.5, 5.5) crosses the wall at x=10, so a
                // valid route must pass above or below rows 4 to 7. The .5 coordinates aim at cell
                // centres.
                var route = map.SearchPath(8.5f, 5.5f, 12.5f, 5.5f);
                Assert.NotNull(route);
                Assert.Equal(new Vector2(12.5f, 5.5f), route.Last());
                Assert.DoesNotContain(route, p => map.IsBlock(p.x, p.y));
                Assert.Contains(route, p => p.y >= 8 || p.y < 4);

                // Blocks the eight cells of x 14..16 and z 4..6 around (15, 5). That cell is then
                // enclosed and has no route to it, while (15.5, 8.5) outside the ring stays
                // reachable.
                for (int x = 14; x <= 16; x++) for (int z = 4; z <= 6; z++) if (x != 15 || z != 5) map.SetBlock(x + 0.5f, z + 0.5f, true);
                Assert.Null(map.SearchPath(8.5f, 5.5f, 15.5f, 5.5f));
                Assert.NotNull(map.SearchPath(8.5f, 5.5f, 15.5f, 8.5f));
            }
            finally { player.Quit(); }
        }

        [Fact]
        public void AModuleWhoseWindowBundleIsMissingGetsTheGenericWindow()
        {
            StandInPlayer player = Start();
            try
            {
                // Precondition: no bundle file exists for this window, so the window checked below
                // can only come from the fallback.
                Assert.False(File.Exists(Resource.GetManifestFolder(ManifestType.window) + "prefab/windows/nobundlewindow" + Resource.bundleSuffix));
                NoBundleModule module = CyneTra.Module.RegisterModule<NoBundleModule>(true);
                Window window = module.Window;
                Assert.NotNull(window.gameObject);
                Assert.Equal("NoBundleWindow", window.gameObject.name);
                // The fallback window must be placed under Agent.windows and be active.
                Assert.Same(Agent.windows.transform, window.gameObject.transform.parent);
                Assert.True(window.gameObject.activeSelf);
                // The module is unregistered again so it does not stay registered for later tests
                // in the same process.
                CyneTra.Module.UnRegisterModule<NoBundleModule>();
            }
            finally { player.Quit(); }
        }

        [Fact]
        public void EngineMenuButtonsOpenTheirWindowsWithoutAnError()
        {
            var log = new StringWriter();
            StandInPlayer player = Start(log);
            try
            {
                player.Run("key F7"); player.Frames(2);
                // Only log text written after this point is searched for exceptions, so anything
                // logged during start-up or while opening the menu is ignored.
                int at = log.ToString().Length;
                player.Run("click 日志"); player.Frames(2);
                Assert.Contains("日志显示器", PlayerScreen.Dump());
                player.Run("click 模块"); player.Frames(2);
                Assert.Contains("模块状态", PlayerScreen.Dump());
                Assert.DoesNotContain("Exception", log.ToString().Substring(at));
            }
            finally { player.Quit(); }
        }

        [Fact]
        public void StopAudioStopsEverySoundOfTheId()
        {
            StandInPlayer player = Start();
            try
            {
                // Any non-looping clip from the audio table will do, so a finished clip cannot be
                // mistaken for a stopped one.
                int id = UT_Config.Data.GetAll<DAudio>().First(a => !a.loop).id;
                Agent agent = Agent.CreateEmpty("sounds", null, true);
                agent.PlayAudio(id);
                agent.PlayAudio(id);
                player.Frames(2);
                // The same id played twice must give two sources playing at once, so StopAudio has
                // more than one to stop.
                Assert.Equal(2, agent.gameObject.GetComponentsInChildren<AudioSource>().Count(a => a.isPlaying));
                agent.StopAudio(id);
                player.Frames(2);
                Assert.DoesNotContain(agent.gameObject.GetComponentsInChildren<AudioSource>(), a => a.isPlaying);
                agent.Destroy();
            }
            finally { player.Quit(); }
        }

        [Fact]
        public void DestroyingASceneDestroysTheMapOfItsGrid()
        {
            StandInPlayer player = Start();
            var scenes = UT_Config.Data.GetAll(typeof(DScene));
            DScene first = (DScene)scenes[0];
            // A scene whose id is not its grid's (map_002 drawn with map_001's prefab).
            var other = new DScene { id = 7, grid = 2, name = "map_seven", path = first.path };
            scenes.Add(other);
            try
            {
                Scene loaded = null;
                Scene.CreateAsync(7, (s, a) => loaded = s);
                // The load completes asynchronously; up to 50 frames are run until the callback
                // has set loaded.
                for (int i = 0; i < 50 && loaded == null; i++) player.Frames(1);
                Assert.NotNull(loaded);
                // The current map after loading has id 2, the scene's grid, not the scene id 7.
                Assert.Equal(2, Map.current.id);
                Assert.NotNull(Map.Find(2));
                Scene.Destroy(7);
                player.Frames(2);
                // After Scene.Destroy(7) and two frames, no map for grid 2 remains.
                Assert.Null(Map.Find(2));
            }
            finally { scenes.Remove(other); player.Quit(); }
        }
    }
}
