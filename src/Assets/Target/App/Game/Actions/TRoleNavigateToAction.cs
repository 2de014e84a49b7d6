/*
 * Walks a Role along a grid path to a target cell, optionally firing a skill as it sets off.
 * Create stores the target and skill before OnCreate runs. OnBegin rounds the start and target to
 * whole cells and moves either one off a blocked cell onto its first free neighbour. It then asks
 * the map for a path, or uses the two end cells if no usable path comes back, and points the role
 * at the first waypoint. OnUpdate pops each waypoint as the role reaches it and re-aims at the
 * next one. The action stops when the role dies or the queue empties, and OnEnd calls the move and
 * fire inputs again with false.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Target.App.Game.Modules;
using UT_Config;
using CyneTra;
using UT_Data;
using UT_State;
using UnityEngine;

namespace Assets.Target.App.Game.Actions
{
    public class TRoleNavigateToAction : TAction
    {
        protected Role m_role; // 动作发起者
        protected Vector2 mTargetPos; //目标位置
        protected DProfession m_dProfession; //职业配置
        protected int mSkillID = 0; //技能
        PaintManagerModule m_mdlPaint;
        /// <summary>
        /// The module is looked up on first use and cached, so the lookup runs once while the
        /// lookup keeps returning non-null.
        /// </summary>
        PaintManagerModule mdlPaint
        {
            get
            {
                if (m_mdlPaint == null)
                {
                    m_mdlPaint = Module.FindModule<PaintManagerModule>();
                }
                return m_mdlPaint;
            }
        }

        /// <summary>
        /// Waypoints in walking order. OnUpdate reads the front and drops it once the role is close
        /// enough.
        /// </summary>
        protected Queue<Vector2> mPath = new Queue<Vector2>();
        /// <summary>
        /// The eight neighbour offsets, in the fixed order that getNoBlockTileAround tries them.
        /// The diagonal (-1,-1) is tried first.
        /// </summary>
        protected static List<Vector2> TileAround8 = new List<Vector2>()
        {
            new Vector2(-1, -1),
            new Vector2(-1, 0),
            new Vector2(-1, 1),
            new Vector2(0, -1),
            new Vector2(0, 1),
            new Vector2(1, -1),
            new Vector2(1, 0),
            new Vector2(1, 1),
        };

        public TRoleNavigateToAction()
        {
        }

        public static TRoleNavigateToAction Create(Vector2 targetPos, int skillID, float limitTime = -1)
        {
            TRoleNavigateToAction action = new TRoleNavigateToAction();
            action.mSkillID = skillID;
            action.mTargetPos = targetPos;
            action.OnCreate(limitTime);
            return action;
        }

        /// <summary>
        /// 获取这个点周围方向上不是障碍的
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public Vector2? getNoBlockTileAround(Vector2 pos)
        {
            // Returns the first free neighbour in list order. For pos (5,5) with (4,4) blocked and
            // (4,5) free, it returns (4,5). It returns null only when all eight neighbours are
            // blocked.
            foreach (var tile in TileAround8)
            {
                var realTile = tile + pos;
                if (!Map.current.IsBlock(realTile.x, realTile.y)) return realTile;
            }
            return null;
        }

        public override void OnBegin()
        {
            base.OnBegin();

            m_role = m_Target as Role;
            Log("OnBegin");

            m_dProfession = Data.Find<DProfession>(m_role.profession);
            mPath.Clear();

            // Positions are rounded to cell centres, so a role at (2.6, 3.4) searches from cell
            // (3,3).
            var from = new Vector2(
                Mathf.RoundToInt(m_role.position.x), 
                Mathf.RoundToInt(m_role.position.y));
            var to = new Vector2(Mathf.RoundToInt(mTargetPos.x), Mathf.RoundToInt(mTargetPos.y));

            // If every neighbour is also blocked, the blocked cell is kept and passed to the
            // search unchanged.
            if (Map.current.IsBlock(from.x, from.y))
            {
                var realFrom = getNoBlockTileAround(from);
                if (realFrom != null)
                {
                    from = realFrom.Value;
                }
            }

            if (Map.current.IsBlock(to.x, to.y))
            {
                var realTo = getNoBlockTileAround(to);
                if (realTo != null)
                {
                    to = realTo.Value;
                }
            }

            /// 搜索路径
            var result = Map.current.SearchPath(from.x, from.y, to.x, to.y);
            // A null result or a single-point result both fall back to a straight two-point path
            // from start to goal.
            if (result != null && result.Count >= 2)
            {
                foreach (var p in result)
                {
                    mPath.Enqueue(p);
                }
            }
            else
            {
                /// 如果寻找不到路径那么直接起止点作为路径
                mPath.Enqueue(from);
                mPath.Enqueue(to);
            }

            if (mPath.Count != 0)
            {
                // Aims the move input at the first waypoint. If the role is already within reach
                // of it, the first OnUpdate drops it and turns toward the next one.
                var first = mPath.First();
                var targetDir = first - m_role.position;
                m_role.MoveTouched(targetDir.normalized);
            }
            
            // A skill ID of 0 means no skill; otherwise the skill is fired toward the role's
            // facing.
            if (mSkillID != 0)
            {
                m_role.FireSkill(mSkillID);
                m_role.FireTouched(m_role.forward);
            }  
        }
        
        public override void OnUpdate(float deltaTime)
        {
            Log("OnUpdate");

            base.OnUpdate(deltaTime);

            if (m_role.IsState<TDeathState>())
            {
                Log("Role dead, stop");
                Stop();
                return;
            }

            if (mPath.Count == 0)
            {
                Stop();
                return;
            }
            /// 角色
            var first = mPath.First();
            var distance = first - m_role.position;
            // A squared distance of 0.1 means the role counts as arrived within about 0.32 units
            // of the waypoint.
            if (distance.sqrMagnitude <= 0.1f)
            {
                // 走到头了
                mPath.Dequeue();
                if (mPath.Count == 0)
                {
                    Log("Path finished");
                    Stop();
                    return;
                }
                first = mPath.First();
                distance = first - m_role.position;
                m_role.MoveTouched(distance.normalized);
            }
            else if (Time.frameCount % 10 == 0)
            {
                m_role.MoveTouched(distance.normalized);
            }
        }

        public override void OnEnd()
        {
            Log("OnEnd");
            
            // m_role is only set in OnBegin, so this guard covers an action that ends without
            // having begun.
            if (m_role != null)
            {
                m_role.MoveTouched(m_role.forward, false);
                if (mSkillID != 0)
                {
                    m_role.FireTouched(m_role.forward, false);
                }
            }

            base.OnEnd();
        }

        /// <summary>
        /// The body is empty, so every Log call in this class produces no output.
        /// </summary>
        void Log(string format, params object[] para)
        {
        }
    }
}
