/*
 * Routes GearShift's messages to a BepInEx log source, each prefixed with "[GearShift] ". Messages
 * are silently dropped until Init supplies the source. Debug messages are sent at info level, and
 * only while DebugEnabled is true.
 */
using BepInEx.Logging;

namespace GearShift
{
    internal static class Log
    {
        private const string Prefix = "[GearShift] ";

        private static ManualLogSource _source;

        public static bool DebugEnabled { get; set; }

        public static void Init(ManualLogSource source)
        {
            _source = source;
        }

        /// <summary>
        /// Written at info level, so these appear even when BepInEx filters out its debug level.
        /// </summary>
        public static void Debug(string message)
        {
            if (DebugEnabled)
            {
                _source?.LogInfo(Prefix + message);
            }
        }

        public static void Info(string message)
        {
            _source?.LogInfo(Prefix + message);
        }

        public static void Warning(string message)
        {
            _source?.LogWarning(Prefix + message);
        }

        public static void Error(string message)
        {
            _source?.LogError(Prefix + message);
        }
    }
}
