namespace Cyterix
{
    /// <summary>
    /// The on-screen debug console's log line; it goes to the debug log as a normal message.
    /// </summary>
    public static class DebugConsole
    {
        public static void Log(object message)
        {
            CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, message);
        }
    }
}
