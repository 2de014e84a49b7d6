/*
 * Stores a role's numeric attributes as floats keyed by int. A static buffer holds attribute sets
 * parked by role id before the role is ready. Role.Refresh pops the set for its own id and copies
 * each key into its Property.
 */
using System.Collections.Generic;
using com.chameleon.moba.entitys;

namespace CyneTra
{
    public class Property
    {
        public MMO_User mmo_user;
        /// <summary>
        /// Missing keys read as 0, because TryGetValue leaves the out value at its default.
        /// </summary>
        private Dictionary<int, float> m_propertys = new Dictionary<int, float>();
        /// <summary>
        /// Shared by every Property instance and holds one pending set per id. A second Push for
        /// the same id replaces the first set instead of merging with it.
        /// </summary>
        private static Dictionary<uint, Dictionary<int, float>> m_propertyBuffer = new Dictionary<uint, Dictionary<int, float>>();

        public float this[int key]
        {
            get { return Get(key); }
            set { Set(key, value); }
        }

        public float Get(int key)
        {
            float value;
            m_propertys.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Overwrites an existing key or adds a new one, so the indexer setter never throws on a
        /// new key.
        /// </summary>
        public void Set(int key, float value)
        {
            if (m_propertys.ContainsKey(key))
            {
                m_propertys[key] = value;
            }
            else
            {
                m_propertys.Add(key, value);
            }
        }

        public static void Push(uint id, Dictionary<int, float> property)
        {
            if (m_propertyBuffer.ContainsKey(id))
            {
                m_propertyBuffer[id] = property;
            }
            else
            {
                m_propertyBuffer.Add(id, property);
            }
        }

        public static Dictionary<int, float> Pop(uint id)
        {
            if (m_propertyBuffer.ContainsKey(id))
            {
                var buffer = m_propertyBuffer[id];
                // Removing the entry means a buffered set is handed out at most once. An id with
                // nothing pushed yields null.
                m_propertyBuffer.Remove(id);
                return buffer;
            }
            return null;
        }
    }
}
