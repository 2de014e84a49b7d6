/*
 * Wraps a configured visual effect as an agent whose EffectBind component handles the delay,
 * duration and bone following. Create builds or reuses the effect by a name derived from the
 * config id. OnUpdate lets the bind advance each frame and calls Stop once the bind reports its
 * play time is over. Stop halts the bind and destroys the agent, and Play must come after Create
 * has set the target.
 */
using UnityEngine;
using UT_Utility;

namespace CyneTra
{
    public class Effect : Agent
    {
        //目标对象
        protected Agent m_target;
        protected EffectBind m_effectBind;

        //延时
        public float delay
        {
            get
            {
                // Without a bind there is no delay or duration, so both read as 0.
                if (m_effectBind == null) return 0;
                return m_effectBind.delay; 
            }
        }


        //特效持续时间
        public float duration
        {
            get {
                if (m_effectBind == null) return 0;
                return m_effectBind.duration;
            }
        }

        //创建特效
        static public Effect Create(int id, Agent target)
        {
            var dAsset = UT_Config.Data.Find<UT_Data.DAsset>(id);

            if (dAsset != null)
            {
                var pathInfo = dAsset.path;
                var name = string.Format("{0}_{1}_{2}", Token<Effect>.Name, id, Token<Effect>.Vaule);
                // An agent already registered under the same name is reused and only retargeted.
                // Otherwise a new one is loaded under the effects node with the config's cache
                // capacity and delay time.
                var temp = FindAgent(name) as Effect;
                if (temp == null)
                {
                    temp = new Effect();
                    temp.LoadAgent(ManifestType.effect, pathInfo, name, effects.gameObject, true, dAsset.cacheCapcity, dAsset.delayTime);
                }
                temp.m_target = target;
                return temp;
            }
            // Returned when the config id is unknown.
            return null;
        }

        //初始化
        protected override void OnCreate()
        {
            base.OnCreate();

            // The bind script is looked up under "body"; a missing one is skipped in OnUpdate
            // and logged by Play and Stop.
            m_effectBind = GetComponent<EffectBind>("body");

            SetLayer("effect");
            Hide();
        }

        protected override void OnUpdate(float deltaTime)
        {
            if (gameObject != null && m_effectBind != null)
            {
                // The bind has finished its duration, so the whole effect is stopped and destroyed
                // here rather than by the caller.
                if (m_effectBind.isEnd)
                {
                    Stop();
                }
                else
                {
                    m_effectBind.Refesh();
                }
            }
        }

        protected override void OnSetColor(Color color)
        {
            if (m_effectBind != null)
            {
                m_effectBind.SetColor(color);
            }
            base.OnSetColor(color);
        }

        //播放
        public void Play()
        {
            if (gameObject != null)
            {
                if (m_effectBind != null)
                {
                    Show();
                    // The target given to Create must not be null, because its transform is read
                    // directly here; EffectBind.Play itself accepts a null transform.
                    m_effectBind.Play(m_target.transform);
                }
                else
                {
                    Debugger.LogError("【{0}】不存在特效绑定脚本", this.name);
                }
            }
        }

        //停止播放
        public override void Stop()
        {
            if (gameObject != null)
            {
                if (m_effectBind != null)
                {
                    m_effectBind.Stop();
                    Destroy();
                }
                else
                {
                    Debugger.LogError("【{0}】不存在特效绑定脚本", this.name);
                }
            }
            // Runs even when there is no bind or game object, so the base stop always happens.
            base.Stop();
        }
    }
}
