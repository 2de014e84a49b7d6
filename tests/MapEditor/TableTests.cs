/*
 * Exercises the Table layer in-process against the MariaDB through MySqlAdapter. It covers the
 * columns CreateTable builds, Commit inserting or updating by id, Update reading a row back,
 * Delete by id and GetTables mapping every row. The static constructor drops the tables once, so
 * the first CreateTable really creates them. Each instance opens a connection and empties grid, so
 * every test starts with no rows; Dispose closes it.
 */
using System;
using System.Linq;
using UT_Database;
using UT_Table;
using Xunit;

namespace Tests.MapEditor
{
    /// <summary>The rules Table/TableSql rest on, in-process against the MariaDB: the SQL built from [Table]/[Item] classes.</summary>
    public class TableTests : IDisposable
    {
        // Table creates a table once per name and process; the first test of this class finds none.
        static TableTests() { Maria.Drop("grid", "jump", "scene"); Table.Register(); }

        /// <summary>
        /// The port is parsed to uint, so a non-numeric MAPEDITOR_DB_PORT throws here.
        /// </summary>
        readonly MySqlAdapter adapter = new MySqlAdapter(Maria.Host, uint.Parse(Maria.Port), Maria.Name, Maria.User, Maria.Password);

        public TableTests() { Assert.True(adapter.Open()); Table.CreateTable<TGrid>(adapter); adapter.Execute("delete from grid", null); }

        public void Dispose() { adapter.Close(); }

        /// <summary>
        /// Height is fixed at 1 and islets is left unset, so it stays null.
        /// </summary>
        static TGrid Grid(MySqlAdapter adapter, int id, string name, int width, byte[] blocks)
        {
            var grid = Table.CreateTable<TGrid>(adapter);
            grid.id = id; grid.name = name; grid.width = width; grid.height = 1; grid.blocks = blocks;
            return grid;
        }

        [Fact]
        public void CreateTableMakesOneColumnPerItemWithItsTypeLengthNullKeyAndComment()
        {
            Assert.True(adapter.ExistTable("grid"));
            Assert.False(adapter.ExistTable("no_such_table"));
            var columns = Maria.Rows("select column_name,column_type,is_nullable,column_key,column_comment from information_schema.columns where table_schema=@p0 and table_name='grid' order by ordinal_position", Maria.Name)
                .Select(c => string.Join(" ", c));
            // Columns follow the class's items with id last. Only the blobs may be NULL.
            Assert.Equal(new[] { "width int(11) NO  地图宽度", "height int(11) NO  地图高度", "name varchar(255) NO  地图名称",
                "blocks mediumblob YES  阻挡信息", "islets mediumblob YES  孤岛信息", "id int(11) NO PRI 表标志" }, columns);
            Table.CreateTable<TJump>(adapter);
            // TJump's name column is varchar(20), where grid's is 255, so the length is set per
            // item.
            Assert.Equal("varchar(20)", Maria.Rows("select column_type from information_schema.columns where table_schema=@p0 and table_name='jump' and column_name='name'", Maria.Name)[0][0]);
        }

        [Fact]
        public void CommitUpsertsByIdUpdateReadsTheRowAndDeleteRemovesOnlyThatId()
        {
            // The quote, semicolon and comment marker must round-trip as plain text, as the read
            // below checks.
            const string name = "it's; drop table grid; --";
            Assert.Equal(1, Grid(adapter, 5, name, 3, new byte[] { 1, 0, 1 }).Commit());
            Assert.Equal(1, Grid(adapter, 6, "other", 1, null).Commit());
            var grid = Grid(adapter, 5, name + "!", 2, new byte[] { 0, 1 });
            // 1 for a new id; 2 when the id already exists and the row changes.
            Assert.Equal(2, grid.Commit());
            Assert.Equal(new object[] { 2, name + "!", new byte[] { 0, 1 }, DBNull.Value }, Maria.Rows("select width,name,blocks,islets from grid where id=@p0", 5).Single());

            var read = Table.CreateTable<TGrid>(adapter);
            read.id = 5;
            // Set before Update to show that a NULL column leaves the field as it was: islets
            // stays {9}.
            read.islets = new byte[] { 9 };
            read.Update();
            Assert.Equal(new object[] { 2, name + "!", new byte[] { 0, 1 }, new byte[] { 9 } }, new object[] { read.width, read.name, read.blocks, read.islets });
            var missing = Table.CreateTable<TGrid>(adapter);
            missing.id = 99;
            missing.Update();
            // With no row for id 99, Update leaves the fields unset and does not throw.
            Assert.Null(missing.name);

            Assert.Equal(1, read.Delete());
            // Delete returns the rows removed: 0 when the id is absent.
            Assert.Equal(0, missing.Delete());
            Assert.Equal(new object[] { 6 }, Maria.Rows("select id from grid").Single());
        }

        [Fact]
        public void GetTablesReturnsEveryRowWithItsColumnTypesAndLeavesNullColumnsAtTheirDefault()
        {
            // Row 1 has NULL islets and row 2 has NULL blocks.
            Maria.Rows("insert into grid (width,height,name,blocks,islets,id) values (@p0,@p1,@p2,@p3,null,@p4),(@p5,@p6,@p7,null,@p8,@p9)", 2, 1, "a", new byte[] { 1, 1 }, 1, 1, 1, "b", new byte[] { 3 }, 2);
            var grids = Table.GetTables<TGrid>(adapter).OrderBy(g => g.id).ToList();
            Assert.Equal(2, grids.Count);
            // A NULL blob column maps to a null field.
            Assert.Equal(new object[] { 1, 2, 1, "a", new byte[] { 1, 1 }, null }, new object[] { grids[0].id, grids[0].width, grids[0].height, grids[0].name, grids[0].blocks, grids[0].islets });
            Assert.Equal(new object[] { 2, "b", null, new byte[] { 3 } }, new object[] { grids[1].id, grids[1].name, grids[1].blocks, grids[1].islets });
            Assert.Equal("grid", grids[1].tableName);
        }
    }
}
