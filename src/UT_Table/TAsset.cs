/*
 * Maps the database table "avatar", with columns path, cacheCapcity, delayTime and description
 * plus the inherited id, and names UT_Data.DAsset as the type its rows are converted to.
 */
using UT_Database;
using UT_Config;

namespace UT_Table
{
    // 资源
    [Table("avatar")]
    [ToData(typeof(UT_Data.DAsset))]
    public class TAsset : Table
    {     
        [Item("path", "varchar", 255, false, false, "资源路径")]
        public string path;                                 // 资源路径

        [Item("cacheCapcity", "int", 11, true, false, "缓存容量")]
        public int cacheCapcity;                            // 资源缓存容量

        [Item("delayTime", "int", 11, true, false, "销毁延迟时间")]
        public int delayTime;                               // 资源销毁延迟时间

        [Item("description", "varchar", 255, false, false, "资源描述")]
        public string description;                          // 资源描述
    }
}
