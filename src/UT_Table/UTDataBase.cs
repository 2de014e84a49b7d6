/*
 * Database table descriptions for the color and matchColor sets. Each column is declared with an
 * Item attribute, and each table links to its data class through ToData.
 */
using UT_Database;
using UT_Data;

namespace UT_Table
{
    [UT_Database.Table("color"), UT_Database.ToData(typeof(UT_Data.DColor))]
    public class TColor : UT_Database.Table
    {
        [UT_Database.Item("redColor", "varchar", 255, false, false, "红方颜色")]
        public string redColor;
        [UT_Database.Item("blueColor", "varchar", 255, false, false, "蓝方颜色")]
        public string blueColor;
    }
    /// <summary>
    /// The same four string fields as DMatchColor, each stored as a varchar of 255.
    /// </summary>
    [UT_Database.Table("matchColor"), UT_Database.ToData(typeof(UT_Data.DMatchColor))]
    public class TMatchColor : UT_Database.Table
    {
        [UT_Database.Item("color", "varchar", 255, false, false, "阵营颜色")]
        public string color;
        [UT_Database.Item("redColor", "varchar", 255, false, false, "红色通道遮罩")]
        public string redColor;
        [UT_Database.Item("greenColor", "varchar", 255, false, false, "绿色通道遮罩")]
        public string greenColor;
        [UT_Database.Item("blueColor", "varchar", 255, false, false, "蓝色通道遮罩")]
        public string blueColor;
    }
}
