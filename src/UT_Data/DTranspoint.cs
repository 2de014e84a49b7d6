/*
 * Row of the "transpoint" config that pairs source and target map coordinates with a yaw and a
 * pitch.
 */
namespace UT_Data
{
    using UT_Config;

    [Data("transpoint")]
    public class DTranspoint : Data
    {
        /// <summary>
        /// The ushort coordinates can hold only 0 to 65535.
        /// </summary>
        [Field]
        public ushort xFrom;
        [Field]
        public ushort zFrom;
        [Field]
        public int mapFrom;
        [Field]
        public ushort xTo;
        [Field]
        public ushort zTo;
        [Field]
        public int mapTo;
        [Field]
        public float yaw;
        [Field]
        public float pitch;
    }
}
