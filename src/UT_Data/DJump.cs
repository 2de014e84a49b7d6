/*
 * Describes one row of the "jump" config, whose Field members the config loaders fill by name, and
 * ties it to UT_Table.TJump through ToTable.
 */
namespace UT_Data
{
    using System.Collections.Generic;
    using UT_Config;

    [Data("jump"), ToTable(typeof(UT_Table.TJump))]
    public class DJump : Data
    {
        [Field]
        public int map;
        [Field]
        public string name;
        [Field]
        public int fromID;
        [Field]
        public int toID;
        [Field]
        public int xFrom;
        [Field]
        public int zFrom;
        [Field]
        public int xTo;
        [Field]
        public int zTo;

        public DJump()
        {
        }

        /// <summary>
        /// Returns the loaded rows whose map equals the given value.
        /// </summary>
        public static System.Collections.Generic.List<DJump> FindInMap(int map)
        {
            return DJump.GetDataSet<DJump>(jump => jump.map == map);
        }
    }
}
