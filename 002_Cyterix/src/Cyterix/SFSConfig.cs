/*
 * Holds one shared, writable static timeout value that starts at 300.0.
 */
namespace Cyterix 
{
    public class SFSConfig
    {
        public static float TIME_OUT = 300.0f;
    }
}
