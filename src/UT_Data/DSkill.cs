/*
 * Row of the "skill" config, tied to UT_Table.TSkill; the config loaders set every Field member by
 * its name.
 */
namespace UT_Data
{
    using UT_Config;

    [Data("skill"), ToTable(typeof(UT_Table.TSkill))]
    public class DSkill : Data
    {
        [Field]
        public int motion;
        [Field]
        public int effect;
        [Field]
        public int audio;
        [Field]
        public int comboSkill;
        [Field]
        public int resetSkill;
        /// <summary>
        /// Float fields such as comboDelay are parsed by the decoder Data.decoders holds for float,
        /// and int fields by the one for int.
        /// </summary>
        [Field]
        public float comboDelay;
        /// <summary>
        /// 攻击生效时刻
        /// </summary>
        [Field]
        public float fireTime;
        /// <summary>
        /// 确定攻击距离时刻
        /// </summary>
        [Field]
        public float fixedTime;

        [Field]
        public int interrupt;
        [Field]
        public int sustained;
        [Field]
        public int damage;
        [Field]
        public int type;
        [Field]
        public float angle;
        [Field]
        public float distance;

        [Field]
        public int hitPlayerAddPower;
        [Field]
        public int hitGroundAddPower;
    }
}
