/*
 * Keeps one static, ordered list of polling handlers; Update calls each in registration order and
 * removes any that returns true, so each acts as a wait until its condition first holds.
 */
namespace UT_Utility
{
    using System.Collections.Generic;

    /// <summary> 听事件 </summary>
    public class ListenEvent
    {
        /// <summary>事件监听队列</summary>
        private static LinkedList<ListenEventHander> m_ListenEventHanderList = new LinkedList<ListenEventHander>();

        /// <summary> 注册 </summary>
        public static void Register(ListenEventHander listenEvent)
        {
            // Null and already-registered handlers are ignored, so each handler appears at most
            // once.
            if (null != listenEvent && !m_ListenEventHanderList.Contains(listenEvent))
            {
                m_ListenEventHanderList.AddLast(listenEvent);
            }
        }

        /// <summary> 取消注册 </summary>
        public static void Unregister(ListenEventHander listenEvent)
        {
            if (null != listenEvent && m_ListenEventHanderList.Contains(listenEvent))
            {
                m_ListenEventHanderList.Remove(listenEvent);
            }
        }

        /// <summary> 听事件 </summary>
        public static void Update()
        {
            LinkedListNode<ListenEventHander> cur = m_ListenEventHanderList.First;
            LinkedListNode<ListenEventHander> next = null;

            while (null != cur)
            {
                // Next is read before the call because a removed node's Next becomes null.
                next = cur.Next;
                if (cur.Value())
                {
                    // Removing by value finds this node, since duplicates are never registered.
                    Unregister(cur.Value);
                    cur = next;
                }
                else
                {
                    cur = cur.Next;
                }
            }
        }
    }
}
