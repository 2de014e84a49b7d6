/*
 * Fixed-capacity ring buffer of reference items shared between threads: Enqueue writes at m_tail,
 * Dequeue reads at m_head, and every change runs under a lock on the buffer array.
 */
using UnityEngine;


namespace UT_Utility
{
    public class DQueue<T> where T : class
    {
        T[] m_buffer;
        /// <summary>
        /// Head equals tail both when the queue is empty and when it is full, so m_size is what
        /// tells the two apart.
        /// </summary>
        volatile int m_head, m_tail, m_size, m_capacity;
        public DQueue(int capacity)
        {
            m_buffer = new T[capacity];
            m_head = m_tail = m_size = 0;
            m_capacity = capacity;
        }

        public int Count
        {
            get { return m_size; }
        }

        public bool Enqueue(T data)
        {
            lock (m_buffer)
            {
                if (m_capacity == m_size)
                {
                    Debugger.LogError("<color=#ff0000>队列已满</color>");
                    return false;
                }
                m_buffer[m_tail] = data;
                // Wraps back to slot 0, so with capacity 4 a tail of 3 becomes 0.
                m_tail = (m_tail + 1) % m_capacity;
                ++m_size;
                return true;
            }
        }

        public T Dequeue()
        {
            lock (m_buffer)
            {
                if (m_size == 0)
                {
                    Debugger.LogError("<color=#ff0000>队列已空</color>");
                    return null;
                }
                T data = m_buffer[m_head];
                // Clearing the slot drops the queue's reference so the item can be collected.
                m_buffer[m_head] = null;
                m_head = (m_head + 1) % m_capacity;
                --m_size;
                if (m_size == 0 && m_head != m_tail)
                {
                    Debugger.LogError("消息队列异常!");
                }
                return data;
            }
        }
    }
}
