/*
 * Row of the "motion" config holding a name and a description string.
 */
namespace UT_Data
{
    using UT_Config;
    [Data("motion")]
    public class DMotion : Data
    {
        [Field]
        public string name;

        [Field]
        public string description;

        public DMotion()
        { }
    }
}
