/*
 * Maps the "weapon" table, adding an asset column; rows convert to UT_Data.DWeapon.
 */
using UT_Config;
using UT_Database;

namespace UT_Table
{
    // 武器表
    [Table("weapon")]
    [ToData(typeof(UT_Data.DWeapon))]
    public class TWeapon : Table
    {
        [Item("asset", "int", 11, false, false, "武器资源")]
        public int asset;
    }
}
