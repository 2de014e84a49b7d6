/*
 * Row of the "scene" config with grid, name and path fields, tied to the TScene table type.
 */
namespace UT_Data
{
    using UT_Config;
    using UT_Table;
    using UT_Utility;

    [Data("scene"), ToTable(typeof(TScene))]
    public class DScene : Data
    {
        [Field]
        public int grid;
        [Field]
        public string name;
        [Field]
        public string path;

        public DScene()
        {
        }
    }
}
