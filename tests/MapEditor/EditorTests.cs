/*
 * Drives the map editor program through GamePlayer commands (frames, clicks, typing, mouse, keys,
 * axes). It checks the screen text the editor reports, the MariaDB rows it writes and the bytes of
 * map_001.dat. Maria takes its settings from MAPEDITOR_DB_* variables and runs SQL with @p0-style
 * parameters. Editor drops the tables and logs in; CreateMap1 then opens map 1. Cell reads the
 * hovered cell from the screen, Blocks reads one byte per cell from the grid row, and DatBlock
 * reads one bit per cell from the .dat. Tests that write the .dat restore it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using Xunit;

namespace Tests.MapEditor
{
    /// <summary>The MariaDB that .ci/mariadb starts; MAPEDITOR_DB_HOST/PORT/USER/PASSWORD/NAME change the defaults.</summary>
    public static class Maria
    {
        /// <summary>
        /// A setting falls back to its default only when the variable is unset.
        /// </summary>
        static string Env(string name, string value) { return Environment.GetEnvironmentVariable("MAPEDITOR_DB_" + name) ?? value; }
        public static readonly string Host = Env("HOST", "127.0.0.1"), Port = Env("PORT", "3306"), User = Env("USER", "editor"), Password = Env("PASSWORD", "editor"), Name = Env("NAME", "map_editor_test");

        public static List<object[]> Rows(string sql, params object[] values)
        {
            // Opens a new connection on each call and disposes it at the end.
            using var connection = new MySqlConnection($"Server={Host};Port={Port};Database={Name};User ID={User};Password={Password}");
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            // Values bind by position to @p0, @p1 and so on, so the SQL must use those names.
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
            var rows = new List<object[]>();
            using var reader = command.ExecuteReader();
            // Statements without a result set return an empty list. A NULL column comes back as
            // DBNull.Value, as TableTests asserts.
            while (reader.Read()) { var row = new object[reader.FieldCount]; reader.GetValues(row); rows.Add(row); }
            return rows;
        }

        /// <summary>Drops the tables so that the program creates them again.</summary>
        public static void Drop(params string[] tables) { foreach (string t in tables) Rows("drop table if exists " + t); }

        /// <summary>Types the five fields of a database window (the first five text fields on the screen).</summary>
        public static void Type(GamePlayer player, string password = null)
        {
            // Fields 1 to 5 take host, port, database, user and password. A null password uses the
            // configured one, so Editor("wrong") types a bad one.
            player.Send("frames 1", "type 1 " + Host, "type 2 " + Port, "type 3 " + Name, "type 4 " + User, "type 5 " + (password ?? Password), "frames 1");
        }
    }

    /// <summary>The map editor (second program of the player) as a user drives it, against the MariaDB.</summary>
    public class EditorTests
    {
        /// <summary>
        /// Written by F6 and by 导出, so every test that writes it saves and restores its bytes.
        /// </summary>
        static readonly string Dat = Path.Combine(GamePlayer.RepositoryRoot(), "data/Config/Map/map_001.dat");

        static GamePlayer Editor(string password = null)
        {
            // With the tables dropped, login has to create them again; the first test checks this.
            Maria.Drop("grid", "jump", "scene");
            var editor = new GamePlayer("MapEditor", "useLua=false", "useRemote=false");
            editor.Send("frames 2");
            Maria.Type(editor, password);
            editor.Send("click 登陆");
            return editor;
        }

        /// <summary>Runs a frame, then frames until text is on the screen; returns that whole screen.</summary>
        static string Look(GamePlayer player, string until, int frames = 300)
        {
            // One frame, then up to the given number of frames until the text shows. The assertion
            // fails if the wait ran out.
            string screen = player.Look("frames 1", "until " + until + " " + frames);
            Assert.Contains(until, screen);
            return screen;
        }

        /// <summary>
        /// Parses the integer after "(label): " on the screen, with a minus sign allowed. int.Parse
        /// throws when the label is absent.
        /// </summary>
        static int Field(string screen, string label) { return int.Parse(Regex.Match(screen, @"\(" + label + @"\): (-?\d+)").Groups[1].Value); }

        /// <summary>The cell under the mouse at x,y, as the edit window shows it.</summary>
        static (int x, int z) Cell(GamePlayer editor, int x, int y)
        {
            // Moves the mouse and runs one frame so the edit window shows the new cell before it
            // is read.
            editor.Send("mouse " + x + " " + y, "frames 1");
            string screen = Look(editor, "X坐标");
            return (Field(screen, "X坐标"), Field(screen, "Z坐标"));
        }

        /// <summary>Creates map 1 (the config's map_001 with its scene) from the list and opens it for editing.</summary>
        static void CreateMap1(GamePlayer editor)
        {
            Look(editor, "window \"登陆地图\"");
            // Id 1, name map_001, 46 × 40: the same size that DatBlock and the loops below assume
            // for map_001.
            editor.Send("click 新建", "frames 1", "type 1 1", "type 2 map_001", "type 3 46", "type 4 40", "frames 1", "click 创建", "frames 60");
            Look(editor, "window \"编辑地图\"");
        }

        /// <summary>
        /// Reads the first column of the first row; this throws when no row has that id.
        /// </summary>
        static byte[] Blocks(int id) { return (byte[])Maria.Rows("select blocks from grid where id=@p0", id)[0][0]; }

        /// <summary>The cells of a .dat file (rows of whole bytes, most significant bit first, 1 = blocked).</summary>
        static bool DatBlock(byte[] dat, int width, int x, int z) { return (dat[z * ((width + 7) / 8) + x / 8] & (0x80 >> (x % 8))) != 0; }

        /// <summary>
        /// First the wrong password is refused; after retyping, login shows the map list and
        /// creates the tables. A row inserted by hand then appears in the list.
        /// </summary>
        [Fact]
        public void ReadyWindowReportsAWrongPasswordThenLoginCreatesTheTablesAndListsTheMaps()
        {
            using var editor = Editor("wrong");
            Assert.Contains("Access denied", Look(editor, "打开数据库异常"));
            editor.Send("click 确认");
            Maria.Type(editor);
            editor.Send("click 登陆");
            Look(editor, "window \"登陆地图\"");
            // count(*) comes back as a 64-bit value, hence 2L.
            Assert.Equal(2L, Maria.Rows("select count(*) from information_schema.tables where table_schema=@p0 and table_name in ('grid','jump')", Maria.Name)[0][0]);
            editor.Send("click 返回", "frames 1");
            Maria.Rows("insert into grid (width,height,name,id) values (@p0,@p1,@p2,@p3)", 8, 8, "listed", 77);
            Maria.Type(editor);
            editor.Send("click 登陆");
            Assert.Contains("(名称): listed", Look(editor, "window \"登陆地图\""));
        }

        /// <summary>
        /// Creation writes a zeroed row, creating the same id again is refused, and deletion waits
        /// for confirmation.
        /// </summary>
        [Fact]
        public void MapListCreatesRefusesAnExistingIdAndDeletesAfterAsking()
        {
            using var editor = Editor();
            Look(editor, "window \"登陆地图\"");
            editor.Send("click 新建", "frames 1", "type 1 9001", "type 2 test_map", "type 3 16", "type 4 8", "frames 1", "click 创建", "frames 5");
            Assert.Contains("(名称): test_map", Look(editor, "window \"编辑地图\""));
            var row = Maria.Rows("select width,height,name,blocks,islets from grid where id=@p0", 9001).Single();
            Assert.Equal(new object[] { 16, 8, "test_map" }, row.Take(3));
            // 16 × 8 = 128 bytes, one byte per cell, all zero for a new map.
            Assert.Equal(new byte[128], row[3]);
            Assert.Equal(new byte[128], row[4]);
            editor.Send("click 返回", "frames 2", "click 新建", "frames 1", "type 1 9001", "frames 1", "click 创建");
            Look(editor, "数据库中已存在");
            editor.Send("click 确认", "frames 1", "click 返回");
            Look(editor, "window \"登陆地图\"");
            editor.Send("click 删除");
            Look(editor, "删除地图[test_map]数据");
            // The row is still there while the confirmation is showing.
            Assert.Single(Maria.Rows("select id from grid"));
            editor.Send("click 确定", "frames 2");
            Assert.DoesNotContain("test_map", Look(editor, "window \"登陆地图\""));
            Assert.Empty(Maria.Rows("select id from grid"));
        }

        /// <summary>
        /// A brush stroke reaches the database only on 保存, and F6 writes it into the .dat and
        /// blocks the test role.
        /// </summary>
        [Fact]
        public void BrushSavesAndF6WritesTheDatAndAppliesTheMapToTheWalkingRole()
        {
            byte[] original = File.ReadAllBytes(Dat);
            try
            {
                using var editor = Editor();
                CreateMap1(editor);
                // Records the cell at the screen centre before F8 hides the window, so that the
                // blocked cells can be checked against it.
                var start = Cell(editor, 640, 360);
                // the edit window covers the middle: F8 hides it to brush there, ] widens the brush to 6
                editor.Send("key F8", "frames 1", "key RightBracket", "frames 1", "key RightBracket", "frames 1", "key RightBracket", "frames 1",
                    "key Q", "frames 1", "button 0 down", "frames 2", "button 0 up", "frames 1", "key F8");
                Look(editor, "window \"编辑地图\"");
                // The brush stroke alone has not written the row.
                Assert.Equal(0, Blocks(1).Sum(b => b));
                editor.Send("click 保存");
                Look(editor, "保存成功");
                byte[] blocks = Blocks(1);
                // 49 = 7 × 7 cells set to 1, three on each side of the centre, matching the .dat
                // probes at −3/+3 (blocked) and +4 (clear).
                Assert.Equal(49, blocks.Sum(b => b));
                // The blob is row-major by z: index = z × 46 + x.
                Assert.Equal(1, blocks[start.z * 46 + start.x]);
                editor.Send("click 确认", "key F6", "frames 2");
                Look(editor, "[x] 应用(F6)");
                byte[] dat = File.ReadAllBytes(Dat);
                // The .dat holds a bit per cell, (46 + 7) / 8 = 6 bytes per row.
                Assert.True(DatBlock(dat, 46, start.x, start.z) && DatBlock(dat, 46, start.x - 3, start.z + 3) && !DatBlock(dat, 46, start.x + 4, start.z));
                // applied: the role stands in blocked cells and cannot walk; set (Q) takes the map off again
                editor.Send("mouse 1250 700", "axis Vertical 1", "frames 30", "axis Vertical 0");
                // With the map applied, the same walk that moves the role elsewhere leaves it on
                // its cell.
                Assert.Equal(start, Cell(editor, 640, 360));
                editor.Send("key Q", "frames 2", "mouse 1250 700", "axis Vertical 1", "frames 30", "axis Vertical 0");
                Assert.NotEqual(start, Cell(editor, 640, 360));
            }
            finally { File.WriteAllBytes(Dat, original); }
        }

        /// <summary>
        /// Import copies the .dat bit for bit into the blob. Export then writes back only the cells
        /// brushed afterwards.
        /// </summary>
        [Fact]
        public void ImportTakesTheConfigGridsBlocksAndExportWritesThemWithTheBrushedCells()
        {
            byte[] original = File.ReadAllBytes(Dat);
            try
            {
                using var editor = Editor();
                CreateMap1(editor);
                editor.Send("click 导入");
                Look(editor, "导入成功");
                byte[] blocks = Blocks(1);
                // Checks every cell of the 46 × 40 grid: 1 where the original .dat bit is set,
                // else 0.
                for (int z = 0; z < 40; z++) for (int x = 0; x < 46; x++) Assert.Equal(DatBlock(original, 46, x, z) ? 1 : 0, blocks[z * 46 + x]);
                editor.Send("click 确认");
                var cell = Cell(editor, 150, 360);
                // A brush click at the recorded cell; the loop at the end allows changes only
                // within one cell of it.
                editor.Send("button 0 down", "frames 1", "button 0 up");
                // walked to the far corner, the clearing brush (E) on the last cell reaches the last column and row;
                // the camera window first sets the yaw the walk is measured in (the camera keeps the last one saved)
                editor.Send("click 摇杆控制器", "frames 2", "slide 6 -35", "frames 2", "click 摇杆控制器", "frames 30");
                editor.Send("mouse 1250 700", "axis Horizontal 1", "frames 250", "axis Horizontal 0", "axis Vertical 1", "frames 40", "axis Vertical 0", "frames 5");
                // (45,39) is the last column and row, so the clearing brush there is clipped at
                // the edges.
                Assert.Equal((45, 39), Cell(editor, 690, 440));
                editor.Send("key E", "frames 1", "key F8", "frames 1", "button 0 down", "frames 1", "button 0 up", "frames 1", "key F8", "frames 1", "click 保存");
                Look(editor, "保存成功");
                // The four cells the clearing brush reaches inside the grid.
                var corner = new[] { (44, 38), (45, 38), (44, 39), (45, 39) };
                Assert.All(corner, c => Assert.Equal(0, Blocks(1)[c.Item2 * 46 + c.Item1]));
                editor.Send("click 确认", "mouse 640 360", "frames 1", "click 导出");
                Look(editor, "导出地图【map_001】");
                byte[] dat = File.ReadAllBytes(Dat);
                // The clicked cell and its neighbour at x+1, z−1 are now blocked in the file.
                Assert.True(DatBlock(dat, 46, cell.x, cell.z) && DatBlock(dat, 46, cell.x + 1, cell.z - 1));
                Assert.All(corner, c => Assert.False(DatBlock(dat, 46, c.Item1, c.Item2)));
                // Every cell outside the 3 × 3 around the click and outside the corner keeps its
                // original bit.
                for (int z = 0; z < 40; z++) for (int x = 0; x < 46; x++)
                        if ((Math.Abs(x - cell.x) > 1 || Math.Abs(z - cell.z) > 1) && !corner.Contains((x, z))) Assert.Equal(DatBlock(original, 46, x, z), DatBlock(dat, 46, x, z));
            }
            finally { File.WriteAllBytes(Dat, original); }
        }

        /// <summary>
        /// Left click sets the start and right click cancels it; two more left clicks place start
        /// and end. The clear tool on the start cell then deletes the row.
        /// </summary>
        [Fact]
        public void JumpTabPlacesAJumpRightButtonCancelsAndClearRemovesIt()
        {
            using var editor = Editor();
            CreateMap1(editor);
            editor.Send("click 跳点", "frames 1");
            var from = Cell(editor, 150, 300);
            // The second left click picks the same cell again, since the mouse has not moved since
            // Cell.
            editor.Send("button 0 down", "frames 1", "button 0 up", "frames 1", "button 1 down", "frames 1", "button 1 up", "frames 1");
            editor.Send("button 0 down", "frames 1", "button 0 up", "frames 1");
            var to = Cell(editor, 1150, 400);
            editor.Send("button 0 down", "frames 1", "button 0 up", "frames 1");
            string screen = Look(editor, "(起点:)");
            Assert.Contains($"({from.x},{from.z}):[1]", screen);
            var jump = Maria.Rows("select map,name,xFrom,zFrom,xTo,zTo,fromID,toID from jump").Single();
            // The row stores map 1, the default name, both cells and fromID and toID of 1.
            Assert.Equal(new object[] { 1, "跳点1", from.x, from.z, to.x, to.z, 1, 1 }, jump);
            editor.Send("click 清除", "frames 1", "mouse 150 300", "frames 1", "button 0 down", "frames 1", "button 0 up", "frames 1");
            Assert.DoesNotContain("起点", Look(editor, "[x] 清除(E)"));
            Assert.Empty(Maria.Rows("select id from jump"));
        }

        /// <summary>
        /// 摇杆控制器 toggles the camera window, and the role moves both with the vertical axis and with
        /// a drag on the joystick.
        /// </summary>
        [Fact]
        public void WalkTestRoleMovesWithKeysAndStickAndTheCameraWindowToggles()
        {
            using var editor = Editor();
            CreateMap1(editor);
            editor.Send("click 摇杆控制器");
            Assert.Contains("主相机距离", Look(editor, "window \"相机调试器\""));
            editor.Send("click 摇杆控制器", "frames 1");
            Assert.DoesNotContain("相机调试器", Look(editor, "[ ] 摇杆控制器"));
            var start = Cell(editor, 640, 360);
            editor.Send("mouse 1250 700", "axis Vertical 1", "frames 30", "axis Vertical 0");
            var walked = Cell(editor, 640, 360);
            Assert.NotEqual(start, walked);
            editor.Send("mouse 1250 700", "frames 1", "drag MapEditor/窗体/InGameSyncWindow/Joystick/JMove 100 0", "frames 30", "pointer MapEditor/窗体/InGameSyncWindow/Joystick/JMove up");
            // The joystick drag moves the role as well.
            Assert.NotEqual(walked, Cell(editor, 640, 360));
            editor.Send("click 返回");
            Look(editor, "window \"登陆地图\"");
        }

        /// <summary>
        /// The overlay statistics on screen change as the map is brushed, islets are shown and
        /// computed, and a jump is placed.
        /// </summary>
        [Fact]
        public void OverlayDrawsCellLinesBlockedCellsBrushIsletsAndJumps()
        {
            using var editor = Editor();
            CreateMap1(editor);
            Cell(editor, 150, 360);
            string screen = Look(editor, "X坐标");
            Assert.Matches(@"GL: lines green \d+, quads red 9\b", screen);
            editor.Send("button 0 down", "frames 1", "button 0 up", "click 是否显示孤岛信息", "frames 1", "click 自动计算孤岛信息", "click 跳点", "frames 1");
            Cell(editor, 150, 300);
            editor.Send("button 0 down", "frames 1", "button 0 up", "frames 1");
            Cell(editor, 1150, 400);
            editor.Send("button 0 down", "frames 1", "button 0 up", "frames 1");
            screen = Look(editor, "X坐标");
            // Red lines appear only after the brush, islet and jump steps above.
            Assert.Matches(@"lines red \d+", screen);
            Assert.Matches(@"lines yellow 1\b", screen);
            Assert.Matches(@"quads #[0-9A-F]{6} \d+", screen);
        }
    }
}
