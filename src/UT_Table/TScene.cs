/*
 * Maps the "scene" table, with a grid reference, name and path plus the inherited id; rows convert
 * to UT_Data.DScene.
 */
using UT_Database;

namespace UT_Table
{
    // 场景
    [Table("scene")]
    [ToData(typeof(UT_Data.DScene))]
    public class TScene : Table
    {
        [Item("grid", "int", 11, false, false, "地形栅格")]
        public int grid;                                // 地形栅格

        [Item("name", "varchar", 255, false, false, "场景名称")]
        public string name;                             // 场景名称

        [Item("path", "varchar", 255, false, false, "场景路径")]
        public string path;                             // 场景路径
    }
}
