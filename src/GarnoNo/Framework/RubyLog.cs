using UnityEngine;

namespace GarnoNo.Framework
{
    /// <summary>
    /// Framework logging to the engine's Debug log, each line prefixed with its tag.
    /// </summary>
    public static class RubyLog
    {
        public static void Log(string tag, string message)
        {
            Debug.Log(Format(tag, message));
        }

        public static void LogW(string tag, string message)
        {
            Debug.LogWarning(Format(tag, message));
        }

        public static void LogE(string tag, string message)
        {
            Debug.LogError(Format(tag, message));
        }

        private static string Format(string tag, string message)
        {
            return "[" + tag + "] " + message;
        }
    }
}
