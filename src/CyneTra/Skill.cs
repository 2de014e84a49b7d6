/*
 * Keeps per-role skill slot state: the skill id each slot position would fire, a combo timer per
 * slot and a cooldown timer per skill id. Instances are cached per role id through Create and
 * Find, and one of them can be made the static current. Fire calls Refresh, which advances or
 * resets the slot's skill from the DSkill config depending on whether that slot's combo timer is
 * still running, then hands the chosen id to Role.self. The getters only read the timers and
 * return 0 for unknown keys.
 */
using UnityEngine;
using System.Collections.Generic;
using UT_Data;
using UT_Config;
using UT_Action;

namespace CyneTra
{
    public class Skill
    {
        public const float WaitTime = 1.5f;

        /// <summary>
        /// Set by Focus and cleared by Free; Free clears it even when a different instance is the
        /// current one.
        /// </summary>
        public static Skill current { get; private set; }

        #region 公开接口

        /// <summary>
        /// Restarts an existing combo timer for the slot; positions without a timer are ignored and
        /// nothing is created.
        /// </summary>
        public void SetComboTime(byte position,float time)
        {
            FiniteTime finiteTime;
            if (m_comboTime.TryGetValue(position, out finiteTime))
            {
                finiteTime.Start(time);
            }
        }
        /// <summary>
        /// Returns 0 both for an unknown id and for a finished cooldown, so 0 means ready.
        /// </summary>
        public float GetCDProgress(int id)
        {
            FiniteTime finiteTime;
            if (m_skillCD.TryGetValue(id, out finiteTime))
            {
                if (finiteTime.isEnd)
                {
                    return 0f;
                }
                return finiteTime.progress; 
            }
            return 0;
        }
        public float GetCDTime(int id)
        {
            FiniteTime finiteTime;
            if (m_skillCD.TryGetValue(id, out finiteTime))
            {
                return finiteTime.restTime;
            }
            return 0;
        }
        /// <summary>
        /// Gives the full length of the last started combo window, not the time left, which
        /// GetComboTime returns.
        /// </summary>
        public float GetComboDelay(byte position)
        {
            FiniteTime finiteTime;
            if (m_comboTime.TryGetValue(position, out finiteTime))
            {
                return finiteTime.duration;
            }
            return 0;
        }
        public float GetComboProgress(byte position)
        {
            FiniteTime finiteTime;
            if (m_comboTime.TryGetValue(position, out finiteTime))
            {
                if (finiteTime.isEnd)
                {
                    return 0f;
                }
                return finiteTime.progress; 
            }
            return 0;
        }
        public float GetComboTime(byte position)
        {
            FiniteTime finiteTime;
            if (m_comboTime.TryGetValue(position, out finiteTime))
            {
                return finiteTime.restTime;
            }
            return 0;
        }

        /// <summary>
        /// One Skill per role id: a second Create with the same id returns the cached instance
        /// instead of a new one.
        /// </summary>
        public static Skill Create(uint id)
        {
            Skill skill;
            if (!m_roleSkill.TryGetValue(id, out skill))
            {
                skill = new Skill();
                m_roleSkill.Add(id, skill);
            }
            return skill;
        }
        /// <summary>
        /// Returns null when no Skill was created for the id.
        /// </summary>
        public static Skill Find(uint id)
        {
            Skill skill;
            m_roleSkill.TryGetValue(id, out skill);
            return skill;
        }
        public void Focus()
        {
            current = this;
        }
        public void Free()
        {
            current = null;
        }
        /// <summary>
        /// Reads the slot without the combo logic of Refresh; -1 when the slot is empty.
        /// </summary>
        public int GetUse(byte position)
        {
            int skillID;
            if (m_useSkill.TryGetValue(position, out skillID))
            {
                return skillID;
            }
            return -1;
        }
        /// <summary>
        /// Returns -1 and changes nothing while the local role is firing or running a TJumpBy
        /// action, when the slot is empty, or when the skill has no DSkill config.
        /// </summary>
        public int Refresh(byte position)
        {
            Role owner = Role.self;
            if (owner.isFire || owner.IsAction<TJumpBy>())
            {
                return -1;
            }
            int skillID;
            if (m_useSkill.TryGetValue(position, out skillID))
            {
                DSkill skillData = UT_Config.Data.Find<DSkill>(skillID);
                if (skillData != null)
                {
                    // The indexer requires a combo timer for every position in m_useSkill; a slot
                    // without one throws KeyNotFoundException.
                    FiniteTime finiteTimer = m_comboTime[position];
                    // Example: the slot holds 101, whose comboSkill is 102. While the combo timer
                    // runs, the slot becomes 102 and 102 is returned; after it ends, a resetSkill
                    // of 101 on 102 puts the slot back to 101. With neither set, the current id is
                    // kept and returned.
                    if (!finiteTimer.isEnd&&skillData.comboSkill > 0)
                    {
                        skillID = skillData.comboSkill;
                    }
                    else if (skillData.resetSkill > 0)
                    {
                        skillID = skillData.resetSkill;
                    }
                    // The chosen id is written back, so Refresh is stateful: two calls inside one
                    // combo window can step two links down the chain.
                    m_useSkill[position] = skillID;
                    return skillID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Like SetComboTime, only restarts a cooldown timer already registered for the id.
        /// </summary>
        [uLua.NoToLua] 
        public void RunCD(int id, float cdTime)
        {
            FiniteTime finiteTimer;
            if (m_skillCD.TryGetValue(id, out finiteTimer))
            {
                finiteTimer.Start(cdTime);
            }
        }
        /// <summary>
        /// Timers are stopped first so the Refresh pass sees every combo window as ended and takes
        /// the resetSkill branch. Refresh still returns early while the role is firing or jumping,
        /// leaving those slots unchanged.
        /// </summary>
        public void Reset()
        {
            foreach (FiniteTime finiteTimer in m_comboTime.Values)
            {
                finiteTimer.Stop();
            }
            foreach (FiniteTime finiteTimer in m_skillCD.Values)
            {
                finiteTimer.Stop();
            }
            // Walks the slot positions that have combo timers; Refresh does not change m_comboTime.
            foreach (byte item in m_comboTime.Keys)
            {
                Refresh(item);
            }
        }
        /// <summary>
        /// Refresh both picks and stores the id; nothing is fired when it returns -1.
        /// </summary>
        public void Fire(byte index)
        {
            int skillID = Refresh(index);

            if (skillID != -1)
            {
                Role.self.FireSkill(skillID);
            }
        }
        #endregion

        #region 数据
        private static Dictionary<uint, Skill> m_roleSkill = new Dictionary<uint, Skill>();
        //直接使用的技能
        private Dictionary<byte, int> m_useSkill = new Dictionary<byte, int>();
        //后置的CDz技能 <技能id,cd>
        private Dictionary<int, FiniteTime> m_skillCD = new Dictionary<int, FiniteTime>();
        //装备的技能<技能位置,连招cd>
        private Dictionary<byte, FiniteTime> m_comboTime = new Dictionary<byte, FiniteTime>();
        #endregion
    }
}
