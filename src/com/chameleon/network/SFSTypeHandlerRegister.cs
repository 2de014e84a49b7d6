/*
 * Maps message type names to a handler that pairs the message's Type with a processor value of the
 * generic type TAction. Handlers are registered and unregistered by message class and looked up by
 * the name string. Only the short Type.Name is used as the key, so lookups have to pass that
 * unqualified name.
 */
using com.chameleon.moba.data;
using System;
using System.Collections.Generic;

namespace com.chameleon.network
{
    public class SFSTypeHandlerRegister<TAction>
    {
        /// <summary>
        /// Pairs a registered message Type with its processor; GetTypeHandler returns one of these.
        /// </summary>
        public class SFSTypeHandler
        {
            public Type MessageType;
            public TAction MessageProcessor;

            public SFSTypeHandler(Type messageType, TAction messageProcessor)
            {
                this.MessageType = messageType;
                this.MessageProcessor = messageProcessor;
            }
        }

        /// <summary>
        /// Keyed by Type.Name without the namespace, so two message classes with the same short
        /// name would share one slot.
        /// </summary>
        private Dictionary<string, SFSTypeHandler> m_table = new Dictionary<string, SFSTypeHandler>();

        public SFSTypeHandlerRegister()
        {

        }

        public bool RegisterTypeHandler<T>(TAction respond)
            where T : SFSMessage
        {
            Type messageType = typeof(T);
            string name = messageType.Name;
            SFSTypeHandler handler = null;
            // The first registration for a name wins: a later one returns false and leaves the
            // existing handler unchanged.
            if (m_table.TryGetValue (name, out handler))
            {
                return false;
            }
            handler = new SFSTypeHandler (messageType, respond);
            m_table.Add (name, handler);
            return true;
        }

        /// <summary>
        /// Returns false when no handler is registered under that type's name.
        /// </summary>
        public bool UnregisterTypeHandlers<T>()
             where T : SFSMessage
        {
            Type messageType = typeof(T);
            string name = messageType.Name;
            if (m_table.ContainsKey(name))
            {
                m_table.Remove(name);
                return true;
            }
            return false;
        }

        public void UnregisterAll()
        {
            m_table.Clear();
        }

        /// <summary>
        /// Returns null when the name is unknown, so callers must check before using MessageType or
        /// MessageProcessor.
        /// </summary>
        public SFSTypeHandler GetTypeHandler(string typeName)
        {
            SFSTypeHandler handler = null;
            if (m_table.TryGetValue(typeName, out handler))
            {
                return handler;
            }
            return null;
        }
    }
}
