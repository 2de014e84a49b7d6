/*
 * Sits between the socket and the game loop. Parse is called from Client's receive path; it splits
 * the byte stream into length-prefixed messages, builds each through Message.Create and queues it.
 * It then tells the caller how many trailing bytes to keep. PushEvent queues callbacks such as
 * connect and disconnect. Each call to Dispath handles at most one queued message and runs at most
 * one queued event, so it has to be called repeatedly, for example once per frame.
 */
using System;
using uLua;

namespace VelleNo
{

    /// <summary>
    /// 调度器
    /// </summary>
    public class Dispatcher
    {
        private UT_Utility.DQueue<Message>         m_MessageQueue = new UT_Utility.DQueue<Message>(10240);      //消息队列
        private UT_Utility.DQueue<Action>          m_EventQueue = new UT_Utility.DQueue<Action>(1024);          //事件队列

        /// <summary>
        /// 解析接收到的数据
        /// </summary>
        /// <param name="streamBuffer">接收的数据</param>
        /// <param name="streamLength">接收的长度</param>
        /// <returns></returns>
        [NoToLua]
        public int Parse(ref byte[] streamBuffer, int streamLength)
        {
            int start = 0, num = 0;
            while (start < streamLength)
            {
                // At least 10 bytes must remain before the header is read; if fewer remain, they
                // are handed back as leftover.
                int messageLength = 10;
                uint messageType = 0;
                try
                {
                    #region 如果这次收到的数据还不到足够解析获取报文长度，则下次解析
                    if (start + messageLength > streamLength)
                    {
                        // Returns the count of unparsed bytes so Client keeps them; with 50 bytes
                        // holding messages of 20 and 25, start reaches 45, 45 plus 10 exceeds 50,
                        // and 5 is returned.
                        return streamLength - start;
                    }
                    #endregion
                    #region 解析报文长度
                    Message.FetchLengthAndType(ref streamBuffer, start, out messageLength, out messageType);
                    // A non-positive length cannot advance start, so parsing stops with -1 and
                    // Client drops the buffer.
                    if (messageLength <= 0)
                    {
                        UT_Utility.Debugger.LogError("协议解析错误");
                        return -1;
                    }
                    // The message is not complete yet, so its bytes from start on are returned as
                    // leftover.
                    if (messageLength > streamLength - start)
                    {
                        return streamLength - start;
                    }
                    #endregion
                    #region 解析报文
                    // The copy includes the header, because Message reads its header back from
                    // these same bytes.
                    byte[] dataBuffer = new byte[messageLength];
                    Array.ConstrainedCopy(streamBuffer, start, dataBuffer, 0, messageLength);
                    Message message = Message.Create(messageType, false, dataBuffer);
                    if (message == null)
                    {
                        // A null message is only logged; start still moves past it, so the stream
                        // stays in step.
                        UT_Utility.Debugger.Log("<color=#ff0000>不存在接收报文</color><color=#00ff00>[{0}]</color>", messageType);
                    }
                    else
                    {
                        m_MessageQueue.Enqueue(message);
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // After an exception, start still advances by messageLength; this is the
                    // parsed length if the header was read, or 10 if the header read itself threw.
                    UT_Utility.Debugger.LogException("报文[{0}]解析异常", ex, messageType);
                }
                start = start + messageLength;
                ++num;
            }
            // Reaching exactly streamLength means no partial message is left.
            return 0;
        }
        /// <summary>
        /// 加入事件队列
        /// </summary>
        [NoToLua]
        public void PushEvent(Action action)
        {
            m_EventQueue.Enqueue(action);
        }
        /// <summary>
        /// 回调
        /// </summary>
        [NoToLua]
        public void Dispath()
        {
            // The message is decoded and handled with Respond(true), then closed here; OnRespond
            // implementations must not depend on it staying open.
            if (m_MessageQueue.Count > 0)
            {
                Message message = m_MessageQueue.Dequeue();
                message.Respond(true);  //目前仅处理响应
                message.Close();
            }
            if (m_EventQueue.Count > 0)
            {
                Action action = m_EventQueue.Dequeue();
                if (action != null)
                {
                    action();
                }
            }
        }
    }
}
