/*
 * Lazily creates one shared T on first access, separately for each closed generic type.
 */
namespace CyneTra
{
    public class Singleton<T> where T : new()
    {
        private static T m_Singleton;

        public static T singleton
        {
            get
            {
                if (m_Singleton == null)
                {
                    m_Singleton = new T();
                }
                return m_Singleton;
            }
        }
    }
}
