/*
 * Static Java-class calls: the generic overload returns a value but takes no arguments, while the
 * void overload passes arguments but returns nothing.
 */
namespace Facebook.Unity.Mobile.Android
{
    internal interface IAndroidJavaClass
    {
        T CallStatic<T>(string methodName);

        void CallStatic(string methodName, params object[] args);
    }
}
