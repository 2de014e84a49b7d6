/*
 * Runs a timed action on an Agent in three phases: begin, repeated update, then end. SetBegin and
 * SetEnd install PlayAction callbacks, and the Add*Event methods add listeners that fire in the
 * same phases. Each callback is first called with false in RunWithTarget to get its duration, then
 * called with true when its phase runs. RunWithTarget must come before the phases, because it sets
 * the target and folds both durations into m_limitTime. m_isActive and m_isComplete keep the end
 * phase from firing twice.
 */
namespace CyneTra
{
    using System;
    using UT_Utility;

    public class TAction : FiniteTime
    {
        protected Agent m_Target = null;

        protected PlayAction m_beginCall = null;
        protected object[] m_beginArgs = null;
        protected float m_beginTime = 0;
        protected TEvent<TAction> m_beginEvent = new TEvent<TAction>();

        protected TEvent<TAction> m_updateEvent = new TEvent<TAction>();

        protected PlayAction m_endCall = default(PlayAction);
        protected object[] m_endArgs = null;
        /// <summary>
        /// Duration the end callback reports when called with false; OnUpdate starts the end phase
        /// this long before m_limitTime.
        /// </summary>
        protected float m_endTime = 0;
        protected TEvent<TAction> m_endEvent = new TEvent<TAction>();

        private bool m_isComplete = false;

        protected bool m_isActive = false;

        public Agent Target
        {
            get
            {
                return m_Target;
            }
        }

        public bool isActive
        {
            get
            {
                return m_isActive;
            }
        }

        public virtual void RunWithTarget(Agent target)
        {
            m_Target = target;
            // Calling with false only asks how long each phase takes; the real work runs later
            // with true.
            if (m_beginCall != null)
            {
                m_beginTime = m_beginCall(this, false, m_beginArgs);
            }
            if (m_endCall != null)
            {
                m_endTime = m_endCall(this, false, m_endArgs);
            }
            // The limit is stretched so it is never shorter than both phases together, e.g. limit
            // 1, begin 0.6, end 0.5 gives max(1, 1.1) = 1.1. A result of 0 means there is nothing
            // to update, so begin and end run at once.
            if (m_limitTime >= 0)
            {
                m_limitTime = Math.Max(m_limitTime, m_beginTime + m_endTime);
                if (m_limitTime == 0)
                {
                    OnBegin();
                    OnEnd();
                }
            }
            else
            {
                // Any negative limit becomes -1, and OnUpdate then never reaches the end phase, so
                // only Stop or OnEnd finishes the action.
                m_limitTime = -1;
            }
        }

        public TAction SetBegin(PlayAction call, params object[] args)
        {
            m_beginCall = call;
            m_beginArgs = args;
            return this;
        }

        public TAction SetEnd(PlayAction call, params object[] args)
        {
            m_endCall = call;
            m_endArgs = args;
            return this;
        }

        public TAction AddBeginEvent(TEvent<TAction>.CallBack call, params object[] args)
        {
            m_beginEvent.AddEvent(call, false, args);
            return this;
        }

        public TAction AddUpdateEvent(TEvent<TAction>.CallBack call, params object[] args)
        {
            m_updateEvent.AddEvent(call, false, args);
            return this;
        }

        public TAction AddEndEvent(TEvent<TAction>.CallBack call, params object[] args)
        {
            m_endEvent.AddEvent(call, false, args);
            return this;
        }

        internal TAction CloneEvent(TAction target)
        {
            m_beginEvent.Clone(target.m_beginEvent);

            m_updateEvent.Clone(target.m_updateEvent);

            m_endEvent.Clone(target.m_endEvent);
            return this;
        }

        public T As<T>() where T : TAction
        {
            return this as T;
        }

        public virtual bool IsTarget<T>() where T : TAction
        {
            return this is T;
        }

        public virtual Type GetRunType()
        {
            return GetType();
        }

        public virtual T GetRunObject<T>() where T : TAction
        {
            return this as T;
        }

        protected virtual void OnCreate(float limitTime)
        {
            Start(limitTime, 0, true);
        }

        /// <summary>
        /// Calls Resume, runs the begin callback for real and fires the begin listeners before
        /// marking the action active; clearing m_isComplete lets a replayed action end again.
        /// </summary>
        public virtual void OnBegin()
        {
            Resume();
            if (m_beginCall != null)
            {
                m_beginCall(this, true, m_beginArgs);
            }
            m_beginEvent.Fire(this);

            if (m_isActive)
            {
                UT_Utility.Debugger.Log("<color=#ff0000>{0}已激活</color>", GetType().Name);
            }
            else
            {
                m_isActive = true;
            }

            m_isComplete = false;
        }

        public virtual void OnUpdate(float deltaTime)
        {
            if (!m_isComplete)
            {
                // The end phase starts once passTime exceeds m_limitTime - m_endTime: with limit 2
                // and end 0.5 it fires on the first update after 1.5. A negative limit never ends
                // here.
                if (m_limitTime >= 0 && passTime > m_limitTime - m_endTime)
                {
                    if (m_endCall != null)
                    {
                        m_endCall(this, true, m_endArgs);
                    }
                    m_endEvent.Fire(this);
                    // Later updates then do nothing, and OnEnd returns early without firing the
                    // end callback again.
                    m_isComplete = true;
                }
                else
                {
                    m_updateEvent.Fire(this);
                }
            }
        }

        public virtual void OnEnd()
        {
            // Skips actions that already ended in OnUpdate or were never begun, so the end
            // callback fires at most once per begin.
            if (m_isComplete || !m_isActive)
            {
                return;
            }
            if (m_endCall != null)
            {
                m_endCall(this, true, m_endArgs);
            }
            m_endEvent.Fire(this);
            if (m_isActive)
            {
                m_isActive = false;
            }
            else
            {
                UT_Utility.Debugger.Log("<color=#00ff00>{0}未激活</color>", GetType().Name);
            }
            m_isComplete = true;
        }

        /// <summary>
        /// OnEnd runs before base.Stop so an action stopped early still fires its end callback and
        /// listeners.
        /// </summary>
        public override void Stop()
        {
            OnEnd();
            base.Stop();
        }

        public virtual TAction Reverse()
        {
            return null;
        }

        public virtual TAction Clone()
        {
            return null;
        }

        /// <summary>
        /// Stops the target and fires the end listeners if the end phase has not run; unlike OnEnd
        /// it neither calls the end callback nor sets m_isComplete.
        /// </summary>
        public virtual void Complete()
        {
            m_Target.Stop();
            if (!m_isComplete)
            {
                m_endEvent.Fire(this);
            }
        }

        /// <summary>
        /// Swaps the end callback but keeps the rest of the limit: limit 2 with end 0.5 drops to
        /// 1.5, and a new end of 0.8 raises it to 2.3. With a null call the old end time is only
        /// subtracted.
        /// </summary>
        public virtual void ReplaceEnd(PlayAction call, params object[] args)
        {
            m_limitTime -= m_endTime;
            m_endCall = call;
            m_endArgs = args;
            if (m_endCall != null)
            {
                m_endTime = m_endCall(this, false, m_endArgs);
                m_limitTime += m_endTime;
            }
        }

        public virtual bool RemoveInChild(TAction child)
        {
            return false;
        }
    }
}
