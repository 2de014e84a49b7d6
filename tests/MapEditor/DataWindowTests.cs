/*
 * Checks the game's 数据 window against the MariaDB in both directions: 导入 fills the scene table
 * from scene.xml, and 导出 appends the grid table's rows to grid.xml. Both tables are dropped first
 * so that the import meets no old rows. grid.xml's original bytes are written back in the finally,
 * whatever the outcome.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests.MapEditor
{
    /// <summary>The engine menu's 数据 window (8) in the game, against the MariaDB.</summary>
    public class DataWindowTests
    {
        [Fact]
        public void ImportWritesEverySceneConfigIntoSceneAndExportAppendsEveryGridRowToGridXml()
        {
            string root = GamePlayer.RepositoryRoot(), xml = Path.Combine(root, "data/Config/Xml/grid.xml");
            var scenes = XDocument.Load(Path.Combine(root, "data/Config/Xml/scene.xml")).Root.Elements("scene").ToList();
            byte[] original = File.ReadAllBytes(xml);
            Maria.Drop("grid", "scene");
            try
            {
                using var server = Servers.Start();
                using var game = GamePlayer.Game(server);
                // F7 and the 数据 click open the window. The test then waits up to 100 frames for
                // the database address field.
                game.Send("until txt_name  Text: Player 3000", "key F7", "frames 1", "click 数据", "frames 1", "until 远程数据库地址 100");
                Maria.Type(game);
                // Waits for text that never appears, so frames run until the wait gives up.
                game.Send("click 导入", "frames 1", "until ~end 0");
                // Asserts that the wait ended with the not-found reply.
                game.Expect("not found: ~end");
                var rows = Maria.Rows("select id,grid,name,path from scene order by id");
                // Each scene element must equal one row, in id order, across id, grid, name and
                // path.
                Assert.Equal(scenes.Select(s => new object[] { (int)s.Attribute("id"), (int)s.Attribute("grid"), (string)s.Attribute("name"), (string)s.Attribute("path") }), rows);

                // Created by hand with the column layout that TableTests checks, so that export
                // finds two known rows.
                Maria.Rows("create table grid (width int(11) not null, height int(11) not null, name varchar(255) not null, blocks mediumblob null, islets mediumblob null, id int(11) primary key)");
                Maria.Rows("insert into grid (width,height,name,id) values (@p0,@p1,@p2,@p3),(@p4,@p5,@p6,@p7)", 8, 4, "exported_a", 9001, 16, 8, "exported_b", 9002);
                game.Send("click 导出", "frames 1", "until ~end2 0");
                game.Expect("not found: ~end2");
                var grids = XDocument.Load(xml).Root.Elements("grid").ToList();
                // Export appends exactly the two rows and removes none of the existing entries.
                Assert.Equal(XDocument.Load(new MemoryStream(original)).Root.Elements("grid").Count() + 2, grids.Count);
                Assert.Equal(new[] { "9001 8 4 exported_a", "9002 16 8 exported_b" }, grids.TakeLast(2).Select(g => $"{g.Attribute("id").Value} {g.Attribute("width").Value} {g.Attribute("height").Value} {g.Attribute("name").Value}"));
            }
            finally { File.WriteAllBytes(xml, original); }
        }
    }
}
