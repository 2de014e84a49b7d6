/*
 * Measures a countdown in real seconds since startup, so game time scaling does not affect it, and
 * supports pause and resume. While running, elapsed time is the stored run time plus the time
 * since the last start or resume; pausing folds that span into the stored run time. A negative
 * limit means no end, and a zero limit or a stopped timer counts as ended.
 */
using UnityEngine;

namespace CyneTra
{
    public class FiniteTime
    {
        #region ----- [Private Member] -----
        protected float m_limitTime; //限制时间
        protected float m_startTime; //启动时系统时间
        protected float m_runTime;   //已用时间
        protected bool m_isRunning;  //启动标识
        protected bool m_isPause = true;    //暂停标识
        #endregion

        #region ----- [Property Member] -----
        //属性-已用时间
        public float passTime
        {
            get
            {
                // Assumes the timer is unpaused; while paused, restTime and isEnd read m_runTime
                // directly instead.
                return Mathf.Min(m_limitTime, Time.realtimeSinceStartup - m_startTime + m_runTime);
            }
        }

        //属性-剩余时间
        public float restTime
        {
            get
            {
                if (m_limitTime < 0) return -1;
                if (m_isPause)
                {
                    return m_limitTime - m_runTime;
                }
                return m_limitTime - passTime;
            }
        }

        //属性-结束标识
        public bool isEnd
        {
            get
            {
                if (m_limitTime < 0) return false;
                // Stop sets the limit to 0, so a stopped timer reads as ended until it is started
                // again.
                if (!m_isRunning || m_limitTime == 0) return true;
                if (m_isPause)
                {
                    return m_runTime >= m_limitTime;
                }
                else
                {
                    return progress >= 1;
                }
            }
        }

        //属性-暂停标识
        public bool isPause
        {
            get
            {
                return m_isPause;
            }
        }

        //属性-运行标识
        public bool isRunning
        {
            get
            {
                return m_isRunning;
            }
        }

        //属性-持续时间
        public float duration
        {
            get
            {
                return m_limitTime;
            }
        }

        //属性-进度
        public float progress
        {
            get
            {
                if (m_limitTime <= 0)
                {
                    return 0.0f;
                }
                // For example, a limit of 4 with 1 s left gives 0.75. A paused timer reports
                // progress from its stored run time.
                return Mathf.Min(1 - (restTime / m_limitTime), 1);
            }
        }
        #endregion

        #region ----- [Public Action] -----

        //操作-启动
        public virtual void Start(float limitTime, float runTime = 0, bool isPause = false)
        {
            m_limitTime = limitTime;
            m_runTime = Mathf.Min(limitTime, runTime);
            m_isPause = isPause;
            m_isRunning = true;
            // When started paused, the start time stays at 0 and is set only by Resume.
            m_startTime = m_isPause ? 0 : Time.realtimeSinceStartup;
        }

        public virtual void Pause()
        {
            if (!m_isPause)
            {
                m_isPause = true;
                // For example, Start(2) followed by Pause after 0.5 s stores 0.5. After Resume,
                // 1.5 more seconds bring passTime to 2 and isEnd to true.
                m_runTime = Mathf.Min(m_limitTime, m_runTime + Time.realtimeSinceStartup - m_startTime);
            }
        }

        //操作-恢复
        public virtual void Resume()
        {
            if (m_isPause)
            {
                m_isPause = false;
                m_startTime = Time.realtimeSinceStartup;
            }
        }

        //操作-重置
        public virtual void Reset(float runTime, bool isPause)
        {
            // Keeps the current limit, so after Stop it restarts with a limit of 0 and is ended at
            // once.
            Start(m_limitTime, runTime, isPause);
        }

        //操作-终止
        public virtual void Stop()
        {
            m_isRunning = false;
            m_limitTime = 0;
        }
        #endregion
    }
}
