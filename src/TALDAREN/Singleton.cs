/*
 * Lazily creates one shared T with its parameterless constructor on the first read of instance,
 * then returns that same object.
 */
namespace TALDAREN
{
    public class Singleton<T> where T : new()
    {
        private static T m_instance;

        public static T instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new T();
                }
                return m_instance;
            }
        }
    }
}
