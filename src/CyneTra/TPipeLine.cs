/*
 * Runs actions on two tracks. A queue runs one action at a time in order; Post appends and Send
 * pushes to the front. A separate list of timed actions, added by Run, are all updated on every
 * tick. Update moves finished queue actions out, takes the next from the front of the queue and
 * begins it, and updates the timed list. The cancel methods search the queue, the timed list and
 * the running action.
 */
using System.Collections.Generic;

namespace CyneTra
{
    /// <summary>
    /// 管道线
    /// </summary>
    public class TPipeLine
    {
        /// <summary>
        /// The queue action currently executing. It has already been removed from m_ActionLink, so
        /// it is tracked only here.
        /// </summary>
        private TAction m_RunAction;
        private LinkedList<TAction> m_ActionLink = new LinkedList<TAction>();
        /// <summary>
        /// Timed actions run alongside the queue. Each one is begun when not active, updated each
        /// tick and removed once it ends.
        /// </summary>
        private List<TAction> m_ActionList = new List<TAction>();

        public bool isComplete
        {
            get;
            private set;
        }

        /// <summary>
        /// 往管道里添加一个动作(先进先出)
        /// </summary>
        /// <param name="action"></param>
        public bool Post(TAction action)
        {
            // Rejects null and actions already queued. An action already running or in the timed
            // list is not checked.
            if (action != null && !m_ActionLink.Contains(action))
            {
                if (m_ActionLink.Count == 0)
                {
                    // Resume is called only when the queue was empty. This is the case where the
                    // action will be first in line.
                    action.Resume();
                }

                m_ActionLink.AddLast(action);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 往管道里添加一个动作(先进后出)
        /// </summary>
        /// <param name="action"></param>
        public bool Send(TAction action)
        {
            if (action != null && !m_ActionLink.Contains(action))
            {
                // Goes to the front, so it is the next action taken once the running one ends.
                // Unlike Post it does not call Resume.
                m_ActionLink.AddFirst(action);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 往管道里添加一个时间性动作
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool Run(TAction action)
        {
            if (!m_ActionList.Contains(action))
            {
                m_ActionList.Add(action);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 清空管道
        /// </summary>
        /// <returns></returns>
        public bool Clear()
        {
            // Drops the running and queued actions without calling Stop or OnEnd, and leaves the
            // timed list as it is.
            m_RunAction = null;
            m_ActionLink.Clear();
            return true;
        }

        /// <summary>
        /// 停止管道
        /// </summary>
        public void Stop()
        {
            if (m_RunAction != null)
            {
                m_RunAction.Stop();
            }
        }

        /// <summary>
        /// 取消动作
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool CancelAction(TAction action)
        {
            if (action == null)
            {
                return false;
            }

            // Search order is queue, then timed list, then running action. A match as a child of a
            // queued action is removed without Stop, while matches in the timed list or the
            // running action are stopped.
            foreach (var value in m_ActionLink)
            {
                if (value.RemoveInChild(action))
                {
                    return true;
                }

                if (value == action)
                {
                    m_ActionLink.Remove(action);
                    // Returning right after Remove ends the foreach before it continues over the
                    // changed list.
                    return true;
                }
            }

            foreach (var value in m_ActionList)
            {
                if (value.RemoveInChild(action))
                {
                    action.Stop();
                    return true;
                }

                if (value == action)
                {
                    value.Stop();
                    m_ActionList.Remove(value);
                    return true;
                }
            }

            if (m_RunAction != null)
            {
                if (m_RunAction.RemoveInChild(action))
                {
                    action.Stop();
                    return true;
                }
                else if (m_RunAction == action)
                {
                    m_RunAction.Stop();
                    m_RunAction = null;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 取消动作
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public uint CancelAction<T>() where T : TAction
        {
            uint cancel = 0;
            int count = m_ActionList.Count;
            for (int i = 0; i < count; i++)
            {
                TAction action = m_ActionList[i];
                if (action.IsTarget<T>())
                {
                    action.Stop();
                    m_ActionList.Remove(action);

                    // Stepping the index and count back keeps the loop from skipping the element
                    // that shifted into the removed slot.
                    i--;
                    count--;
                    cancel++;
                }
            }

            foreach (TAction action in m_ActionLink)
            {
                if (action.IsTarget<T>())
                {
                    action.Stop();
                    m_ActionLink.Remove(action);

                    cancel++;
                    // Only the first matching queued action is removed. Stopping the loop here
                    // also avoids enumerating the list after Remove.
                    break;
                }
            }

            // A matching running action is stopped and cleared, but the returned count covers only
            // the timed list and the queue.
            if (m_RunAction != null)
            {
                if (m_RunAction.IsTarget<T>())
                {
                    m_RunAction.Stop();
                    m_RunAction = null;
                }
            }

            return cancel;
        }

        /// <summary>
        /// 取消所有动作
        /// </summary>
        /// <returns></returns>
        public uint CancelAllAction()
        {
            // Affects only the timed list. The queue and the running action keep going.
            uint cancel = (uint)m_ActionList.Count;
            for (int i = 0; i < cancel; i++)
            {
                TAction action = m_ActionList[i];
                action.Stop();
            }
            m_ActionList.Clear();
            return cancel;
        }

        /// <summary>
        /// 刷新管道
        /// </summary>
        /// <param name="deltaTime"></param>
        public void Update(float deltaTime)
        {
            // Example: the running action ended and the queue holds B. The old action gets OnEnd,
            // B is taken and gets OnBegin, and B is not updated until the next tick. With an empty
            // queue the ended action also gets Complete and the slot becomes null.
            bool isEnd = m_RunAction != null && m_RunAction.isEnd;
            bool isBegin = false;
            if (m_RunAction == null || isEnd)
            {
                if (m_RunAction != null)
                {
                    m_RunAction.OnEnd();
                }

                if (m_ActionLink.Count > 0)
                {
                    m_RunAction = m_ActionLink.First.Value;
                    m_ActionLink.RemoveFirst();

                    // A taken action that reports isEnd already still gets OnBegin here and is
                    // handled as finished on the next tick.
                    isEnd = m_RunAction.isEnd;
                }
                else
                {
                    if (m_RunAction != null)
                    {
                        m_RunAction.Complete();
                        m_RunAction = null;
                    }
                    isEnd = true;
                }

                if (m_RunAction != null)
                {
                    m_RunAction.OnBegin();
                    isBegin = true;
                }
            }

            // Runs only when an action kept running from an earlier tick. A paused action is kept
            // but not advanced.
            if (isEnd == false && isBegin == false)
            {
                if (!m_RunAction.isPause)
                {
                    m_RunAction.OnUpdate(deltaTime);
                }
            }

            int count = m_ActionList.Count;
            for (int i = 0; i < count; i++)
            {
                TAction value = m_ActionList[i];
                // A timed action begun here can end in the same pass, and an unfinished one is
                // also updated in that pass.
                if (value.isActive == false)
                {
                    value.OnBegin();
                }

                if (value.isEnd)
                {
                    value.OnEnd();
                    m_ActionList.Remove(value);

                    // Stepping back after Remove keeps the next element from being skipped.
                    i--;
                    count--;
                }
                else
                {
                    value.OnUpdate(deltaTime);
                }
            }
        }

        public bool IsAction<T>() where T : TAction
        {
            // Checks only the running action, not queued or timed ones.
            if (m_RunAction != null)
            {
                return m_RunAction.IsTarget<T>();
            }
            return false;
        }

        /// <summary>
        /// 当前管道类型
        /// </summary>
        /// <returns></returns>
        public string GetActionType()
        {
            if (m_RunAction != null)
            {
                // Uses GetRunType rather than GetType, so the name can come from what the action
                // reports as running.
                var type = m_RunAction.GetRunType();
                return type.Name;
            }
            return "NULL";
        }

        public T GetRunObject<T>() where T : TAction
        {
            if (m_RunAction != null)
            {
                return m_RunAction.GetRunObject<T>();
            }
            return null;
        }
    }
}
