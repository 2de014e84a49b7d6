/*
 * Drives the engine debug menu end to end in a separately launched game process. Each test starts
 * a stub server, launches the game through GamePlayer and sends it text commands (click, key,
 * slide, type, frames, until), then searches the printed screens with Assert and Regex. Start logs
 * in and opens the menu, Look waits for text and returns the whole screen, and Count reads one
 * number from the room window's command table. Env points an environment variable at a fresh
 * temporary folder before the game starts, so the child process inherits it, and restores it on
 * dispose. Opener uses Env to put a recording xdg-open first on PATH, and Opened reads back what
 * that script recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Menu
{
    /// <summary>The engine menu (F7) and its tool windows, used from the player as a user does.</summary>
    public class MenuTests
    {
        /// <summary>Starts the game and logs in; when battle, fights until the battle runs; then opens the menu with F7.</summary>
        static GamePlayer Start(GameServerStub.GameServer server, bool battle)
        {
            var game = GamePlayer.Game(server);
            // Waits for the role-select name field to show Player. The trailing number is the same
            // frame limit that Look passes as frames.
            game.Send("until txt_name  Text: Player 3000");
            // In battle mode the fight button is clicked, and the wait goes on until
            // InGameSyncWindow appears, with the larger limit of 6000.
            if (battle) game.Send("click btn_fight", "until InGameSyncWindow 6000");
            game.Send("key F7");
            // Look asserts that the engine window's title is present, so an F7 press that does
            // nothing fails here rather than later inside a test.
            Look(game, "window \"引擎窗体\"");
            return game;
        }

        /// <summary>Runs two frames (a click takes effect in the next OnGUI, drawn in the one after), then frames until text
        /// is on the screen; returns that whole screen.</summary>
        static string Look(GamePlayer game, string until, int frames = 3000)
        {
            // The until text and the limit are joined into one command. If the limit runs out
            // without the text appearing, the Assert below fails with the whole screen attached.
            string screen = game.Look("frames 2", "until " + until + " " + frames);
            Assert.Contains(until, screen);
            return screen;
        }

        /// <summary>The count printed under a command's label in the room window's table, 0 when it is not listed.</summary>
        static int Count(string screen, string command)
        {
            // The command's label must be followed by a line indented four spaces that holds a
            // numeric label. For example, "label: c2c_move\n    label: 17" yields 17. The command
            // goes into the pattern as is, so it is read as regex syntax.
            var match = System.Text.RegularExpressions.Regex.Match(screen, "label: " + command + "\n    label: (\\d+)");
            // Returning 0 for an unlisted command lets a count that vanished after clearing
            // compare as smaller than an earlier count.
            return match.Success ? int.Parse(match.Groups[1].Value) : 0;
        }

        /// <summary>A folder of its own put in an environment variable the game process inherits; put back on dispose.</summary>
        sealed class Env : IDisposable
        {
            /// <summary>
            /// old holds the variable's value before the swap and may be null. Setting null back on
            /// dispose removes the variable again.
            /// </summary>
            readonly string name, old;
            /// <summary>
            /// Each Env gets a new folder under the system temp path whose name starts with "menu".
            /// </summary>
            public readonly string Dir = Directory.CreateTempSubdirectory("menu").FullName;
            /// <summary>
            /// Field initializers run before the constructor body, so Dir already exists when value
            /// maps it. d =&gt; d points the variable straight at the folder, while the PATH form
            /// prepends the folder.
            /// </summary>
            public Env(string name, Func<string, string> value) { this.name = name; old = Environment.GetEnvironmentVariable(name); Environment.SetEnvironmentVariable(name, value(Dir)); }
            /// <summary>
            /// Restores the variable first, then deletes the folder recursively, together with
            /// anything the game wrote there, such as PlayerPrefs.txt.
            /// </summary>
            public void Dispose() { Environment.SetEnvironmentVariable(name, old); Directory.Delete(Dir, true); }
        }

        /// <summary>PATH with a desktop opener (xdg-open) that writes each folder it is asked to open to Dir/opened.txt.</summary>
        static Env Opener()
        {
            // Putting the folder before the inherited PATH (colon-separated, as on Unix) means
            // this xdg-open is found ahead of any installed one.
            var env = new Env("PATH", d => d + ":" + Environment.GetEnvironmentVariable("PATH"));
            string opener = Path.Combine(env.Dir, "xdg-open");
            // The script appends its first argument as one line to opened.txt inside the folder.
            // The folder path is single-quoted into the script text.
            File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" >> '" + env.Dir + "/opened.txt'\n");
            // Owner read, write and execute (0700) lets the shell run the script.
            // File.SetUnixFileMode is not supported on Windows, so these opener tests need a Unix
            // host.
            File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return env;
        }
        /// <summary>
        /// Sends two frames so the pending click is handled, then returns the trimmed contents of
        /// opened.txt, or "" if the script never wrote it.
        /// </summary>
        static string Opened(Env env, GamePlayer game)
        {
            string file = Path.Combine(env.Dir, "opened.txt");
            game.Send("frames 2");
            // The opener runs as a separate process, so its output is polled up to 100 times at 50
            // ms, about five seconds in all.
            for (int i = 0; i < 100 && !File.Exists(file); i++) System.Threading.Thread.Sleep(50);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : "";
        }

        [Fact]
        public void F7AndTheButtonShowTheMenuAndEachMenuButtonOpensAndClosesItsWindow()
        {
            using (var server = Servers.Start())
            using (var game = Start(server, false))
            {
                // "测试" and "关闭窗口" are buttons of the open menu, so finding both confirms the menu
                // is up.
                Assert.Contains("button: 关闭窗口", Look(game, "button: 测试"));
                game.Send("click 状态");
                Look(game, "window \"状态监视器\"");
                // A second click on the same menu button closes its window. "测试" still showing
                // proves the menu itself stayed open.
                game.Send("click 状态");
                Assert.DoesNotContain("状态监视器", Look(game, "button: 测试"));
                game.Send("click 关闭窗口");
                // With the menu closed, an "打开窗口" button stays on screen to bring it back.
                Assert.DoesNotContain("引擎窗体", Look(game, "button: 打开窗口"));
                game.Send("click 打开窗口");
                Look(game, "window \"引擎窗体\"");
                // F7 toggles the menu, so pressing it while the menu is open closes it.
                game.Send("key F7");
                Assert.DoesNotContain("引擎窗体", Look(game, "button: 打开窗口"));
                game.Quit();
            }
        }

        [Fact]
        public void CameraSlidersChangeTheCameraAndResetRestores()
        {
            // XDG_CONFIG_HOME points at an empty folder, so the game's PlayerPrefs start with
            // nothing saved by earlier runs, and the starting values are the defaults.
            using (new Env("XDG_CONFIG_HOME", d => d))
            using (var server = Servers.Start())
            using (var game = Start(server, true))
            {
                game.Send("click 相机");
                // Keeps the speed label together with whatever number it first shows, so that
                // exact text can be waited for after the reset.
                string first = Regex.Match(Look(game, "label: 移动速度:"), "label: 移动速度:[0-9.]+").Value;
                // slide N value sets the Nth slider. Sliders 1, 6 and 10 drive the labels checked
                // below: move speed, main-camera distance and smoothing time.
                game.Send("slide 1 12", "slide 6 2.5", "slide 10 0.75");
                // Values print with two decimals, so the slide to 12 shows as 12.00.
                string screen = Look(game, "label: 移动速度:12.00");
                Assert.Contains("label: 主相机距离:2.50", screen);
                Assert.Contains("label: 主相机平滑时间:0.75", screen);
                game.Send("click 重置");
                // Reset brings the speed back to its first value.
                screen = Look(game, first);
                // The distance stays at 2.50 after the reset, so the reset does not cover every
                // slider.
                Assert.Contains("label: 主相机距离:2.50", screen);
                game.Quit();
            }
        }

        [Fact]
        public void QuittingSavesTheCameraSettingsAndTheNextBattleStartsFromThem()
        {
            // The prefs folder encloses both game runs, so the second run reads what the first one
            // saved.
            using (var prefs = new Env("XDG_CONFIG_HOME", d => d))
            {
                using (var server = Servers.Start())
                using (var game = Start(server, true))
                {
                    game.Send("click 相机");
                    Look(game, "label: 移动速度:");
                    // Slider 3 drives the adjust-speed label (33). Slider 8 drives the vertical
                    // offset checked again in the second run.
                    game.Send("slide 3 33", "slide 8 2.5");
                    Look(game, "label: 调整速度:33.00");
                    game.Quit();
                }
                // The file is read only after the first game's using block has ended. Single()
                // fails the test if there is no PlayerPrefs.txt anywhere under the folder, or more
                // than one.
                string saved = File.ReadAllText(Directory.GetFiles(prefs.Dir, "PlayerPrefs.txt", SearchOption.AllDirectories).Single());
                // Each entry is a key, a tab and a value; this is the key for the slider set to
                // 33.
                Assert.Contains("Camera_m_CameraSpeed\t33", saved);
                using (var server = Servers.Start())
                using (var game = Start(server, true))
                {
                    game.Send("click 相机");
                    string screen = Look(game, "label: 调整速度:");
                    Assert.Contains("label: 调整速度:33.00", screen);
                    // Pitch, yaw and distance are put back to the team's view when the battle is prepared.
                    Assert.Contains("label: 主相机纵向偏移:2.50", screen);
                    game.Quit();
                }
            }
        }

        [Fact]
        public void ModuleWindowListsTheRunningModules()
        {
            using (var server = Servers.Start())
            using (var game = Start(server, false))
            {
                game.Send("click 模块");
                string screen = Look(game, "window \"模块状态\"");
                // Without a battle only lobby modules run, so the battle controller must be
                // absent.
                Assert.Contains("label: GameModule", screen);
                Assert.Contains("label: SelectRoleModule", screen);
                Assert.DoesNotContain("label: BattleControllerModule", screen);
                game.Quit();
            }
        }

        [Fact]
        public void PlotWindowCreatesListsDeletesAfterAskingOpensTheFolderAndCloses()
        {
            // The plot is written into the repository's data/plots folder, not a temporary one, so
            // the finally below removes it even when an assertion fails.
            string folder = Path.Combine(GamePlayer.RepositoryRoot(), "data", "plots");
            string file = Path.Combine(folder, "menutestPlot.lua");
            using (var opener = Opener())
            using (var server = Servers.Start())
            using (var game = Start(server, false))
            {
                try
                {
                    game.Send("click 剧情");
                    Look(game, "window \"剧情编辑器\"");
                    // Fields 1 and 2 get the author and the name. The frame before the click lets
                    // the typed text be applied before "创建" reads it.
                    game.Send("type 1 t10", "type 2 MenuTest", "frames 1", "click 创建");
                    // The name "MenuTest" becomes the script name "menutest" in field 3 and the
                    // file name menutestPlot.lua.
                    Look(game, "field 3 (脚本名称): menutest");
                    string[] lines = File.ReadAllLines(file);
                    Assert.Contains("作者:t10", lines);
                    Assert.Contains("local menutestPlot=inherit(LPlot)", lines);
                    // The generated Lua holds an author line and a class built with
                    // inherit(LPlot), and it must end by returning that class.
                    Assert.Equal("return menutestPlot;", lines.Last());

                    game.Send("click 打开剧情文件夹");
                    // Both sides go through GetFullPath and the expected folder carries a trailing
                    // slash, so the comparison holds whether or not the opener was given one.
                    Assert.Equal(Path.GetFullPath(folder + "/"), Path.GetFullPath(Opened(opener, game)));

                    game.Send("click 删除");
                    Look(game, "label: 是否删除【menutest】剧情");
                    game.Send("click 取消");
                    // Cancelling the delete dialog keeps both the list entry and the file on disk.
                    Assert.Contains("menutest", Look(game, "button: 打开剧情文件夹"));
                    Assert.True(File.Exists(file));
                    // The frame between the two clicks lets the confirmation dialog be drawn
                    // before "确定" is clicked.
                    game.Send("click 删除", "frames 1", "click 确定");
                    Assert.DoesNotContain("menutest", Look(game, "button: 打开剧情文件夹"));
                    Assert.False(File.Exists(file));

                    game.Send("click 关闭");
                    // "关闭" closes only the plot editor; the engine menu and its "测试" button
                    // remain.
                    string screen = Look(game, "button: 测试");
                    Assert.DoesNotContain("剧情编辑器", screen);
                    Assert.Contains("引擎窗体", screen);
                    game.Quit();
                }
                finally { File.Delete(file); }
            }
        }

        [Fact]
        public void StateWindowShowsTheSelfRoleAndATypedRole()
        {
            using (var server = Servers.Start())
            using (var game = Start(server, true))
            {
                game.Send("click 状态");
                string screen = Look(game, "label: 请输入角色ID");
                // Checks the self role's block line by line: position with three decimals, integer
                // tile position, move and facing vectors (which may be negative), a state named
                // T…State, and a behaviour word.
                Assert.Matches(@"label: 位置:\[\d+\.\d{3},\d+\.\d{3}\]\n    label: 位置:\[\d+,\d+\]\n    label: 移向:\[[-0-9.]+,[-0-9.]+\]\n    label: 面向:\[[-0-9.]+,[-0-9.]+\]\n    label: 状态:\[T\w+State\]\n    label: 行为:\[\w+\]", screen);
                game.Send("type 1 2");
                screen = Look(game, "field 1 (请输入角色ID): 2");
                // Typing id 2 adds a second role's block, so two state lines appear.
                Assert.Equal(2, Regex.Matches(screen, @"label: 状态:\[T\w+State\]").Count);
                game.Send("type 1 99");
                // With id 99 only one state line is on the screen.
                Assert.Single(Regex.Matches(Look(game, "field 1 (请输入角色ID): 99"), "label: 状态:"));
                game.Quit();
            }
        }

        [Fact]
        public void RobotWindowListsTheRobotsAndStopsOne()
        {
            using (var server = Servers.Start())
            using (var game = Start(server, true))
            {
                game.Send("click 机器人");
                string screen = Look(game, "label: 机器人个数:5");
                // Each of the five rows is Robot plus one digit, followed by a grid whose
                // bracketed cell is the selected one, here "激活".
                Assert.Equal(5, Regex.Matches(screen, @"label: Robot\d\n    grid: \[激活\] \| 停止").Count);
                game.Send("click 停止");
                screen = Look(game, "grid: 激活 | [停止]");
                // After one click on "停止", exactly one row has "停止" selected and the others stay
                // active.
                Assert.Single(Regex.Matches(screen, @"grid: 激活 \| \[停止\]"));
                game.Quit();
            }
        }

        [Fact]
        public void LogWindowFiltersByTypeClearsAfterAskingSavesAndOpensTheFolder()
        {
            // Saved logs land in the repository's data/log folder. The file is deleted in finally
            // once its name is known.
            string folder = Path.Combine(GamePlayer.RepositoryRoot(), "data", "log");
            using (var opener = Opener())
            using (var server = Servers.Start())
            using (var game = Start(server, false))
            {
                string saved = null;
                try
                {
                    game.Send("click 日志");
                    Look(game, "label: SelectRoleModule.doUpdatePoints");
                    // With the menu closed, "日志" is the log window's own toggle (type Log).
                    game.Send("click 关闭窗口", "frames 1", "click 日志");
                    // The toggle now shows unchecked, and entries of type Log are hidden.
                    string screen = Look(game, "toggle [ ] 日志");
                    Assert.DoesNotContain("SelectRoleModule.doUpdatePoints", screen);
                    game.Send("click 日志");
                    Look(game, "label: SelectRoleModule.doUpdatePoints");

                    game.Send("click 保存");
                    // The file name comes from the completion label: four digits, then five
                    // dot-separated pairs of digits, then .log.
                    string stamp = Regex.Match(Look(game, "完毕"), @"label: 保存\[(\d{4}(\.\d\d){5})\.log\]完毕").Groups[1].Value;
                    saved = Path.Combine(folder, stamp + ".log");
                    Assert.Contains("SelectRoleModule.doUpdatePoints", File.ReadAllText(saved));
                    // Dismisses the completion message before the next button is used.
                    game.Send("click 确认");

                    game.Send("click 打开文件夹");
                    Assert.Equal(Path.GetFullPath(folder + "/"), Path.GetFullPath(Opened(opener, game)));

                    game.Send("click 清空");
                    Look(game, "label: 是否清除日志?");
                    game.Send("click 取消");
                    // Cancel on the clear dialog keeps the entries.
                    Assert.Contains("SelectRoleModule.doUpdatePoints", Look(game, "button: 保存"));
                    // The frame lets the dialog be drawn before "确定" is clicked.
                    game.Send("click 清空", "frames 1", "click 确定");
                    Assert.DoesNotContain("SelectRoleModule.doUpdatePoints", Look(game, "button: 保存"));
                    game.Quit();
                }
                finally { if (saved != null) File.Delete(saved); }
            }
        }

        [Fact]
        public void RoomWindowShowsTheConnectionUsersDelaysAndCommandCounts()
        {
            using (var server = Servers.Start())
            using (var game = Start(server, true))
            {
                game.Send("click 房间");
                // The ping-pong count can take long to reach 1, so this wait uses a limit of 30000
                // instead of the default.
                string screen = Look(game, "label: 乒乓次数：1", 30000);
                Assert.Contains("label: 房间状态:已连接", screen);
                Assert.Contains("label: 用户个数:6", screen);
                Assert.Matches(@"label: 平均延迟：\d+ms\n    label: 延迟范围：\[\d+,\d+\]ms", screen);
                // The send column is selected, then label pairs of command and count follow.
                // c2c_move must be among them with a count of at least 1.
                Assert.Matches(@"grid: \[发送\] \| 接收\n(    label: \w+\n    label: \d+\n)*    label: c2c_move\n    label: [1-9]\d*", screen);
                game.Send("click 清空指令统计");
                // Robots may send a move or two in the frames before the screen is printed; what was counted is gone.
                Assert.True(Count(Look(game, "grid: [发送] | 接收"), "c2c_move") < Count(screen, "c2c_move"));
                game.Send("click 显示所有窗口");
                // Clicking "显示所有窗口" clears the toggle, and InGameUIWindow then drops out of the
                // dump.
                screen = Look(game, "toggle [ ] 显示所有窗口");
                Assert.DoesNotContain("InGameUIWindow", screen);
                game.Quit();
            }
        }

        [Fact]
        public void TestWindowShowsAllRoleButtonsDeviceInfoAndLogsTheCrashWhileTheGameGoesOn()
        {
            using (var server = Servers.Start())
            using (var game = Start(server, false))
            {
                game.Send("click 测试");
                // The feedback button stays hidden until the show-all-role-buttons action is used.
                Assert.DoesNotContain("btn_Feedback", Look(game, "window \"测试功能\""));
                game.Send("click 显示角色展示面板所有按钮");
                string screen = Look(game, "btn_Feedback  Button");
                Assert.Contains("btn_FacebookLogin  Button", screen);
                game.Send("click 显示设备信息");
                screen = Look(game, "button: 返回");
                // The device table lists the os as Linux, so this assertion needs a Linux host.
                Assert.Contains("label: os\n    label: Linux", screen);
                game.Send("click 返回");
                Assert.DoesNotContain("label: os", Look(game, "button: 模拟空指针崩溃"));
                game.Send("click 模拟空指针崩溃", "frames 2");
                // The simulated null-reference crash must reach the game's output.
                game.Expect("Exception: NullReferenceException");
                game.Send("click 日志");
                // The log window still opening and showing the exception shows the game kept
                // running after the crash.
                Look(game, "label: NullReferenceException");
                game.Quit();
            }
        }

        [Fact]
        public void F8AndF9AndTheTestWindowDrawThePathingAndPaintingGrids()
        {
            using (var server = Servers.Start())
            using (var game = Start(server, true))
            {
                // The pointer is placed at 640,360 before F8 turns on the pathing grid drawing.
                game.Send("mouse 640 360", "key F8");
                string screen = Look(game, "GL: ");
                // F8 draws both green and red lines, at least one of each.
                Assert.Matches(@"GL: (.*, )?lines green [1-9]\d*, lines red [1-9]\d*", screen);
                game.Send("click 测试");
                Look(game, "button: 显示/关闭寻路地格显示");
                game.Send("click 显示/关闭寻路地格显示");
                // The test window's pathing button turns the F8 drawing off again.
                Assert.DoesNotContain("GL: ", Look(game, "button: 显示/关闭喷涂地格显示"));
                game.Send("key F9");
                Assert.Matches(@"GL: lines .* [1-9]\d*", Look(game, "GL: "));
                // The F9 painting grid draws no red lines.
                Assert.DoesNotContain("lines red", Look(game, "GL: "));
                game.Send("click 显示/关闭喷涂地格显示");
                // The painting button in the test window turns the F9 drawing off.
                Assert.DoesNotContain("GL: ", Look(game, "button: 显示/关闭喷涂地格显示"));
                game.Quit();
            }
        }
    }
}
