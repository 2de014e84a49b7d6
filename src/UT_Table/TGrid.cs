/*
 * Grid map row with width, height, name and two blob columns; Save packs the blocks bytes into a
 * bit file under the config folder.
 */
using System.IO; 
using CyneTra; 
using UT_Database;
using VelleNo;

namespace UT_Table
{
    // 栅格地图
    [Table("grid")]
    [ToData(typeof(UT_Data.DGrid))]
    public class TGrid : Table
    {        
        [Item("width", "int", 11, false, false, "地图宽度")]
        public int width;                                    // 地图宽度

        [Item("height", "int", 11, false, false, "地图高度")]
        public int height;                                   // 地图长度

        [Item("name", "varchar", 255, false, false, "地图名称")]
        public string name;                                  // 地图名称
    
        [Item("blocks", "mediumblob", 0, false, true, "阻挡信息")]
        public byte[] blocks;                                // 阻挡信息

        [Item("islets", "mediumblob", 0, false, true, "孤岛信息")]
        public byte[] islets;                                // 孤岛信息

        public void Save()
        {
            // Written to Map/<name>.dat under Resource.configFolder; File.WriteAllBytes throws if
            // that folder does not exist.
            var path = string.Format("{0}Map/{1}.dat", Resource.configFolder, name);

            // 压缩为Byte流
            var byteStream = new ByteStream();
            byteStream.Create(null, null);

            // Each row packs 8 cells per byte, first cell in the highest bit, and is padded with
            // zero bits. For example, width 10 gives two bytes per row, the second holding cells 8
            // and 9 in bits 7 and 6.
            for (var z = 0; z < height; z++) {
                for (var x = 0; x < width;) {
                    var data = 0;
                    for (var i = 0; i < 8; i++) {
                        data <<= 1;

                        if (x < width) {
                            var value = blocks[z * width + x]; 
                            // Only a cell value of 1 counts as blocked; blocks must hold
                            // width*height entries, stored row by row.
                            data |= value == 1 ? 1 : 0;
                        }

                        x++;
                    }
                    byteStream.WriteByte(System.Convert.ToByte(data));
                }
            }
            File.WriteAllBytes(path, byteStream.ToBytes());
        }
    }
}
