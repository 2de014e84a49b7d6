/*
 * Wraps one TCP socket that uses async connect, send and receive. Received bytes collect in a
 * growable buffer, and the Dispatcher's Parse turns them into messages. Any bytes of an unfinished
 * message are kept at the front of the buffer for the next receive. Connect and disconnect
 * callbacks are not run on the socket's callback thread; they are pushed onto the Dispatcher's
 * event queue and run when its Dispath is called. Connect has to succeed before Send does
 * anything.
 */
using System.Net.Sockets;
using System.IO;
using System;

namespace VelleNo
{
    /// <summary>
    /// 客户端
    /// </summary>
    public class Client
    {
        private string             m_strIP;                     //IP
        private int                m_nPort;                     //端口号
        /// <summary>
        /// Holds the leftover bytes of a partial message at the front, followed by newly received
        /// data; it grows by doubling when one message fills it.
        /// </summary>
        private byte[]             m_recvBuffer;                //接受数据
        /// <summary>
        /// The number of leftover bytes of an unfinished message kept at the start of m_recvBuffer;
        /// the next receive writes after them.
        /// </summary>
        private int                m_startIndex;                //数据包起始位置
        private int                m_bufferSize;                //缓冲区尺寸
        private Socket             m_clientSocket;              //客户端套接口
        private Dispatcher         m_dispatcher;                //调度器
        /// <summary>
        /// Stored by Connect and pushed to the dispatcher on connect failure, remote close or
        /// socket error.
        /// </summary>
        private Action             m_onDisconnect;              //接口端开回调

        /// <summary>
        /// bufferSize must be positive; it is also the first receive size, and it doubles whenever
        /// one unfinished message fills the whole buffer.
        /// </summary>
        public Client(int bufferSize)
        {
            m_startIndex = 0;
            m_bufferSize = bufferSize;
            m_recvBuffer = new byte[m_bufferSize];
            OnCreate();
        }

        /// <summary>
        /// IP
        /// </summary>
        public string IP { get { return m_strIP; } }
        /// <summary>
        /// 端口号
        /// </summary>
        public int Port { get { return m_nPort; } }
        /// <summary>
        /// 调度器
        /// </summary>
        public Dispatcher dispatcher { get { return m_dispatcher; } }
        /// <summary>
        /// 连接 
        /// </summary>
        public bool connected { get { return m_clientSocket != null && m_clientSocket.Connected; } }

        /// <summary>
        /// IP连接
        /// </summary>
        public void Connect(string strIP, int nPort, Action onConnect, Action onDisconnect)
        {
            #region 如果当前已经连接则断开当前连接
            // Calling Connect while already connected shuts the old socket down first, so the same
            // Client can reconnect to another endpoint.
            if (connected)
            {
                m_clientSocket.Shutdown(SocketShutdown.Both);
                m_clientSocket.Close();
                m_clientSocket = null;
            }
            #endregion
            #region 初始化
            if (m_clientSocket == null)
            {
                // A fresh IPv4 TCP socket is built; NoDelay turns off Nagle batching, so small
                // messages go out at once.
                m_clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                m_clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                m_clientSocket.NoDelay = true;
            }
            #endregion
            #region 连接服务器
            if (!m_clientSocket.Connected)
            {
                m_strIP = strIP;
                m_nPort = nPort;
                m_onDisconnect = onDisconnect;
                // The onConnect callback travels as the async state and is read back in OnConnect,
                // while onDisconnect is kept in a field for later failures.
                m_clientSocket.BeginConnect(m_strIP, m_nPort, OnConnect, onConnect);
            }
            #endregion
        }
        /// <summary>
        /// 发送
        /// </summary>
        public void Send(byte[] sendBuffer)
        {
            // Empty buffers and sends while disconnected are only logged; a null buffer would
            // throw on the Length check.
            if (connected && sendBuffer.Length > 0)
            {
                m_clientSocket.BeginSend(sendBuffer, 0, sendBuffer.Length, SocketFlags.None, OnSend, null);
            }
            else UT_Utility.Debugger.LogError("<color=#ff0000>服务器断开连接</color>");
        }
        /// <summary>
        /// 断开
        /// </summary>
        public void Disconnect()
        {
            if (connected)
            {
                m_clientSocket.Shutdown(SocketShutdown.Both);
                m_clientSocket.Close();
                m_clientSocket = null;
            }
        }
        /// <summary>
        /// 发送类消息
        /// </summary>
        /// <param name="message">Message类</param>
        public void SendMessage(Message message)
        {
            if (message != null)
            {
                message.Send(this);
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        protected void OnCreate()
        {
            m_dispatcher = new Dispatcher();
        }
        /// <summary>
        /// 在链接
        /// </summary>
        /// <param name="iar"></param>
        protected void OnConnect(IAsyncResult iar)
        {
            try
            {
                // EndConnect throws if the connection failed, which leads to the catch below,
                // where the socket is dropped and the disconnect callback is queued.
                m_clientSocket.EndConnect(iar);
                if (connected)
                {
                    // Receiving starts before the connect callback is queued, so no data that
                    // arrives right after connecting is missed.
                    m_clientSocket.BeginReceive(m_recvBuffer, 0, m_bufferSize, SocketFlags.None, OnRecieve, null);
                    Action onConnect = iar.AsyncState as Action;
                    m_dispatcher.PushEvent(onConnect);
                }
            }
            catch (Exception ex)
            {
                UT_Utility.Debugger.LogException("连接服务器异常", ex);
                if (m_clientSocket != null)
                {
                    m_clientSocket.Close();
                    m_clientSocket = null;
                }
                m_dispatcher.PushEvent(m_onDisconnect);
            }
        }
        /// <summary>
        /// 接收
        /// </summary>
        protected void OnRecieve(IAsyncResult iar)
        {
            if (connected)
            {
                try
                {
                    int recieveLength = m_clientSocket.EndReceive(iar);
                    // A zero-byte receive means the remote side closed the connection.
                    if (recieveLength == 0)
                    {
                        m_dispatcher.PushEvent(m_onDisconnect);
                        m_clientSocket.Close();
                        m_clientSocket = null;
                        return;
                    }
                    // Adds the leftover bytes to the new ones; for example, 20 kept bytes plus 280
                    // new bytes makes 300 bytes to parse.
                    recieveLength = recieveLength + m_startIndex;
                    // Parse returns how many trailing bytes belong to an unfinished message, 0
                    // when everything was consumed, or -1 for a bad header.
                    m_startIndex = m_dispatcher.Parse(ref m_recvBuffer, recieveLength);
                    if (m_startIndex == -1)
                    {
                        // On -1 the whole buffer is dropped and the next receive starts again at
                        // offset 0.
                        m_startIndex = 0;
                    }
                    else if (m_startIndex != 0)
                    {
                        // The unfinished tail is moved to the front. With 300 bytes and 20 left
                        // over, bytes 280 to 299 move to 0 to 19. If the tail fills the whole
                        // buffer, for example 1024 of 1024 bytes, the buffer doubles to 2048 first
                        // so the rest of that message can fit.
                        byte[] tempBuffer = m_recvBuffer;
                        if (m_startIndex == m_bufferSize)
                        {
                            m_bufferSize *= 2;
                            m_recvBuffer = new byte[m_bufferSize];
                        }
                        Array.ConstrainedCopy(tempBuffer, recieveLength - m_startIndex, m_recvBuffer, 0, m_startIndex);
                    }
                    // The next receive fills only the space after the kept bytes, up to the
                    // current buffer size.
                    m_clientSocket.BeginReceive(m_recvBuffer, m_startIndex, m_bufferSize - m_startIndex, SocketFlags.None, OnRecieve, null);
                }
                catch (SocketException)
                {
                    // A socket error is handled like a remote close: the disconnect callback is
                    // queued and the socket is dropped.
                    m_dispatcher.PushEvent(m_onDisconnect);
                    m_clientSocket.Close();
                    m_clientSocket = null;
                }
                catch (Exception ex)
                {
                    UT_Utility.Debugger.LogException("接收数据异常", ex);
                }
            }
        }
        /// <summary>
        /// 发送
        /// </summary>
        protected void OnSend(IAsyncResult iar)
        {
            try
            {
                // EndSend completes the async send; a failure here is only logged and does not
                // disconnect.
                m_clientSocket.EndSend(iar);
            }
            catch (Exception ex)
            {
                UT_Utility.Debugger.LogException("发送数据异常", ex);
            }
        }
    }
}
