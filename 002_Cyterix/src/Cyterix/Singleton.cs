/*
 * Creates one shared instance of T with Activator on the first Instance read and returns that
 * object afterwards.
 */
namespace Cyterix
{
public class Singleton<T> where T : class
{

    static T mInstance = null;

    public static T Instance
    {
        get
        {
            if (mInstance == null)
                mInstance = System.Activator.CreateInstance<T>();
            return mInstance;
        }
    }
}
}
