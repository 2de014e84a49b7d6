/*
 * Drives one projectile as a timed action. OnBegin spawns a coloured agent from the asset found by
 * m_id. Each OnUpdate places the agent on a constant-acceleration path worked out from elapsed
 * time, and OnEnd stops the effect and destroys the agent. The projectile stops running once it
 * passes m_maxDistance from the target, reaches a blocked map cell, or falls to ground height. The
 * preset data is filled in only by Create, which must be used instead of the bare constructor.
 */
using System;
using UnityEngine;
using CyneTra;
using UT_Data;
using UT_Utility;

namespace UT_Action
{
    public class TBullet : TAction
    {
        public TBullet()
            : base()
        {
        }
        public override void OnBegin()
        {
            base.OnBegin();

            DAsset asset = UT_Config.Data.Find<DAsset>(m_id);
            // If no asset matches m_id, no agent is made, and the null checks in OnUpdate and
            // OnEnd cover that case.
            if (asset != null)
            {
                m_owner = this.m_Target.As<Role>();

                string modePath = asset.path;
                // The agent name joins Token<TBullet>.Name and Token<TBullet>.Vaule with an
                // underscore.
                string agentName = string.Format("{0}_{1}", Token<TBullet>.Name, Token<TBullet>.Vaule);
                m_agent = Agent.Create<Agent>(ManifestType.role, modePath, agentName, Agent.roles.gameObject, true, asset.cacheCapcity, asset.delayTime);
                
                m_agent.SetLayer("bullet");

                m_effectBind = m_agent.GetComponent<EffectBind>("body");
                if (m_effectBind != null)
                {
                    m_effectBind.SetColor(m_color);
                    m_effectBind.Play(null);
                }

                m_agent.SetColor(m_color);
                
                m_agent.MoveTo(m_p);
                m_agent.Forward(m_v);

                m_move(m_agent);//move音效要放在这里，否则还可以进行调整
            }
        }
        public override void OnUpdate(float deltaTime)
        {
            if (m_effectBind != null)
            {
                m_effectBind.Refesh();
            }
            // Position comes in closed form from the start values rather than by adding up frames,
            // so deltaTime isn't used. For example, p=(0,10,0), v=(5,0,0), a=(0,-10,0) and t=1
            // give position (5,5,0) and speed (5,-10,0).
            float t = passTime;

            //x=v*t+1/2*a*t*t
            Vector3 position = m_p + m_v * t + 0.5f * m_a * t * t;
            //v=v+at
            Vector3 speed = m_v + m_a * t;


            // The ground height is sampled under the projectile's current x and z.
            float height = Helper.GetHeight("ground", position.x, position.z);

            bool bArrive = false;
            Vector2 pos = new Vector2(position.x, position.z);
            bool bIsUp = Map.current.IsBlock(position.x, position.z);
            // Leaving the range or reaching a blocked cell counts as arrival before the height
            // test is made.
            if (Vector2.Distance(m_Target.position, pos) > m_maxDistance || bIsUp)
            {
                bArrive = true;
            }
            else
            {
                bArrive = position.y <= height;
            }

            if (bArrive)
            {
                // On arrival the agent isn't moved this frame; the action is only marked as no
                // longer running.
                m_isRunning = false;
            }
            else if (m_agent != null)
            {
                m_agent.MoveTo(position);
                m_agent.Forward(speed);
                m_move(m_agent);
            }

            // The base update runs last, so it sees any m_isRunning change made this frame.
            base.OnUpdate(deltaTime);
        }
        public override void OnEnd()
        {
            if (m_effectBind != null)
            {
                // The effect is stopped before the agent that owns it is destroyed.
                m_effectBind.Stop();
            }
            if(m_agent != null)
            {
                m_agent.Destroy();
            }
            base.OnEnd();
        }
        public override TAction Reverse()
        {
            Debugger.LogError("Bullet不支持反向操作!");
            // Callers receive null, so they must check the result before using it.
            return null;
        }
        public override TAction Clone()
        {
            TAction result = TBullet.Create(m_limitTime, m_id, m_color,m_p, m_v, m_a, m_precision, m_maxDistance, m_move).SetBegin(m_beginCall, m_beginArgs).SetEnd(m_endCall, m_endArgs);
            // Reset copies the elapsed run time and pause state, so the clone carries on from the
            // same point on the path.
            result.Reset(m_runTime, m_isPause);

            return result;
        }

        #region 炮弹先只能采用距离判定
        /// <summary>
        /// Returns the nearest hit within 250 units on the layer mask, or a default RaycastHit when
        /// nothing is hit.
        /// </summary>
        RaycastHit Raycast(Vector3 p, Vector3 v, int layer)
        {
            RaycastHit[] hits = Physics.RaycastAll(p, v, 250, layer);

            bool first = false;
            RaycastHit result = new RaycastHit();
            foreach (RaycastHit hit in hits)
            {
                if (first)
                {
                    if (result.distance > hit.distance)
                    {
                        result = hit;
                    }
                }
                else
                {
                    first = true;
                    result = hit;
                }
            }
            return result;
        }
        #endregion

        #region 数据
        //预设数据
        int m_id;
        Color m_color;

        //预设数据
        Vector3 m_p;
        Vector3 m_v;
        Vector3 m_a;
        float m_precision;
        /// <summary>
        /// Largest allowed distance between the target and the projectile's x,z position.
        /// </summary>
        float m_maxDistance;

        //创新数据
        Agent m_agent;
        /// <summary>
        /// Called at spawn and on each moving frame with the agent.
        /// </summary>
        Action<Agent> m_move;

        //拥有者
        Role m_owner;

        //目前只有一个特效绑定,可以改成多个
        EffectBind m_effectBind;

        #endregion

        /// <summary>
        /// Fills in the preset data, then calls OnCreate(limitTime) last.
        /// </summary>
        public static TBullet Create(float limitTime, int id, Color color, Vector3 p, Vector3 v, Vector3 a, float precision,float maxDistance, Action<Agent> move)
        {
            TBullet result = new TBullet();
            result.m_id = id;
            result.m_color = color;

            result.m_p = p;
            result.m_v = v;
            result.m_a = a;
            result.m_precision = precision;
            result.m_maxDistance = maxDistance;
            result.m_move = move;

            result.OnCreate(limitTime);

            return result;
        }
    }
}
