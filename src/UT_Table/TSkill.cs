/*
 * Maps the "skill" table: integer references for motion, effect and audio, combo and reset skill
 * links, float timings, interrupt and sustain modes, damage and energy gains. Rows convert to
 * UT_Data.DSkill.
 */
using UT_Config; 
using UT_Database;

namespace UT_Table
{
    // 技能表
    [Table("skill")]
    [ToData(typeof(UT_Data.DSkill))]
    public class TSkill : Table
    {      
        [Item("motion", "int", 11, false, false, "技能动作")]
        public int motion;                  // 技能动作

        [Item("effect", "int", 11, false, false, "技能特效")]
        public int effect;                  // 技能特效

        [Item("audio", "int", 11, false, false, "技能音效")]
        public int audio;                   // 技能音效

        [Item("comboSkill", "int", 11, false, false, "连击技能ID")]
        public int comboSkill;              // 连击技能ID

        [Item("resetSkill", "int", 11, false, false, "重置技能")]
        public int resetSkill;              // 重置技能

        /// <summary>
        /// The float columns have length 5, so Table writes them as float(5) in the create
        /// statement.
        /// </summary>
        [Item("comboDelay", "float", 5, false, false, "连击技能间隔时间")]
        public float comboDelay;            // 释放间隔时间

        [Item("fireTime", "float", 5, false, false, "播放时间")]
        public float fireTime;              // 释放时间

        [Item("fixedTime", "float", 5, false, false, "禁锢时间")]
        public float fixedTime;             // 禁锢时长

        [Item("interrupt", "int", 11, false, false, "打断模式")]
        public int interrupt;               // 打断模式

        [Item("sustained", "int", 11, false, false, "持续模式")]
        public int sustained;               // 持续模式

        [Item("damage", "int", 11, false, false, "技能伤害")]
        public int damage;                  // 技能伤害

        [Item("hitPlayerAddPower", "int", 11, false, false, "打击玩家获得能量")]
        public int hitPlayerAddPower;       // 打中玩家获得能量

        [Item("hitGroundAddPower", "int", 11, false, false, "打击地面获得能量")]
        public int hitGroundAddPower;       // 打中地面获得能量
    }
}
