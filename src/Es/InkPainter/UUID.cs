/*
 * Hands out a running counter and the type name for each type argument; every closed generic type
 * such as UUID<Foo> keeps its own static counter.
 */
namespace Es.InkPainter
{
    public class UUID<T>
            where T : new()
    {
        public UUID()
        {
        }        

        public static uint Vaule
        {
            get
            {
                // Post-increment, so the first read returns 0, the next 1, and so on.
                return m_value++;
            }
        }
        public static string Name
        {
            get
            {
                return typeof(T).Name;  
            }
        }
        static uint m_value = 0;
    }

}
