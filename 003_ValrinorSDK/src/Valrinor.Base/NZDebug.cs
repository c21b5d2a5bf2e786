namespace Valrinor.Base
{
    /// <summary>
    /// The SDK's log, written to the Unity console and filtered by logLevel: a message is written
    /// when its level is at or above logLevel.
    /// </summary>
    public static class NZDebug
    {
        public enum LogLevel { VERBOSE, DEBUG, WARNING, ERROR, NONE }

        public static LogLevel logLevel = LogLevel.ERROR;

        public static void Verbose(object message)
        {
            if (logLevel <= LogLevel.VERBOSE) UnityEngine.Debug.Log("[NZ] " + message);
        }

        public static void Debug(object message)
        {
            if (logLevel <= LogLevel.DEBUG) UnityEngine.Debug.Log("[NZ] " + message);
        }

        public static void Warning(object message)
        {
            if (logLevel <= LogLevel.WARNING) UnityEngine.Debug.LogWarning("[NZ] " + message);
        }

        public static void Error(object message)
        {
            if (logLevel <= LogLevel.ERROR) UnityEngine.Debug.LogError("[NZ] " + message);
        }
    }
}
