/*
 * Holds one global static debug switch, DebugMode, which starts out on.
 */
namespace Cyterix
{
    public class DebugConfig
    {
        public static bool DebugMode = true;
    }
}
