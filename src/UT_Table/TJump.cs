/*
 * Maps the "jump" table: each row is a named jump point on a map, linking a start area and
 * position (xFrom, zFrom) to an end area and position (xTo, zTo); rows convert to UT_Data.DJump.
 */
using UT_Database;

namespace UT_Table
{
    // 跳跃点
    [Table("jump")]
    [ToData(typeof(UT_Data.DJump))]
    public class TJump : Table
    {
        [Item("map", "int", 11, false, false, "地图ID")]
        public int map;                     // 地图ID

        [Item("name", "varchar", 20, false, false, "跳点名称")]
        public string name;                 // 名称点名称

        [Item("fromID", "int", 11, false, false, "起点区域ID")]
        public int fromID;                  // 起点区域ID

        [Item("toID", "int", 11, false, false, "终点区域ID")]
        public int toID;                    // 终点区域ID

        [Item("xFrom", "int", 11, false, false, "起点X坐标")]
        public int xFrom;                   // 起点X坐标

        [Item("zFrom", "int", 11, false, false, "起点Z坐标")]
        public int zFrom;                   // 起点Z坐标

        [Item("xTo", "int", 11, false, false, "终点X坐标")]
        public int xTo;                     // 终点X坐标
  
        [Item("zTo", "int", 11, false, false, "终点Z坐标")]
        public int zTo;                     // 终点Z坐标
    }
}
