/*
 * Base state built on FiniteTime, so each state carries its own time limit. Create sets the limit
 * and marks the instance usable, and callers chain the Add methods to attach callbacks. The
 * internal hooks fire them: OnEnter starts the timer with the limit and runs enter callbacks,
 * OnUpdate runs update callbacks and then pushed callbacks with the owner role, OnExit pauses the
 * timer, and Complete runs exit callbacks.
 */
using UnityEngine;
using UT_Action;
using UT_Data;
using UT_Utility;

namespace CyneTra
{
    public class TState : FiniteTime
    {
        /// <summary>
        /// m_isCreate is set only here, so a state constructed directly with new is refused by
        /// OnSwitch.
        /// </summary>
        public static T Create<T>(float limitTime) where T : TState, new()
        {
            T state = new T();
            state.m_limitTime = limitTime;
            state.m_isCreate = true;
            return state;
        }
        public T As<T>() where T : TState
        {
            return this as T;
        }
        /// <summary>
        /// Returns this so several Add calls can be chained on one state.
        /// </summary>
        public TState AddEnterEvent(TEvent<TState>.CallBack call, params object[] args)
        {
            m_enterEvent.AddEvent(call,false,args);
            return this;
        }
        public TState AddUpdateEvent(TEvent<TState>.CallBack call, params object[] args)
        {
            m_updateEvent.AddEvent(call, false, args);
            return this;
        }
        public TState AddExitEvent(TEvent<TState>.CallBack call, params object[] args)
        {
            m_exitEvent.AddEvent(call, false, args);
            return this;
        }
        /// <summary>
        /// Pushed callbacks receive the owning Role rather than the state, so OnRegister must have
        /// run before they fire.
        /// </summary>
        protected TState PushEvent(TEvent<Role>.CallBack call, params object[] args)
        {
            m_popupEvent.AddEvent(call, true, args);
            return this;
        }

        #region 内部接口
        internal virtual void OnRegister(Role owner)
        {
            m_owner = owner;
        }
        internal virtual bool OnSwitch(params object[] args)
        {
            return m_isCreate;
        }
        internal virtual void OnEnter(params object[] args)
        {
            Start(m_limitTime);
            m_enterEvent.Fire(this);
        }
        internal virtual void OnUpdate(float deltaTime)
        {
            m_updateEvent.Fire(this);
            m_popupEvent.Fire(m_owner);
        }
        /// <summary>
        /// Pausing rather than stopping keeps the timer's progress; exit callbacks are fired by
        /// Complete, not here.
        /// </summary>
        internal virtual void OnExit(TState next)
        {
            Pause();
        }
        internal void Complete()
        {
            m_exitEvent.Fire(this);
        }
        #endregion
        private bool m_isCreate;
        protected Role m_owner;
        //-进入该状态可执行的一次性事件
        private TEvent<TState> m_enterEvent = new TEvent<TState>();
        //-进入该状态时可执行的非限时事件
        private TEvent<TState> m_updateEvent = new TEvent<TState>();
        //-退出该状态时可执行的一次性事件
        private TEvent<TState> m_exitEvent = new TEvent<TState>();
        //-处理一次性事件的回调
        private TEvent<Role> m_popupEvent = new TEvent<Role>();
    }
}
