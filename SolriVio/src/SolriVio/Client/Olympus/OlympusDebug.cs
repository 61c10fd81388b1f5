using System;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Tagged logger over UnityEngine.Debug: each line is prefixed with its tag, e.g. "[Scenario] ...".
    /// A failed Assert is logged as an error with its stack trace; it does not throw.
    /// </summary>
    public static class OlympusDebug
    {
        public static void Assert(bool condition)
        {
            Assert(condition, "Assertion failed");
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
                UnityEngine.Debug.LogError(message + Environment.NewLine + Environment.StackTrace);
        }

        public static void Log(string tag, string format, params object[] args)
        {
            UnityEngine.Debug.Log(format_(tag, format, args));
        }

        public static void LogWarning(string tag, string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(format_(tag, format, args));
        }

        public static void LogWarning(string tag, Exception ex)
        {
            UnityEngine.Debug.LogWarning(format_(tag, "{0}", new object[] { ex }));
        }

        public static void LogError(string tag, string format, params object[] args)
        {
            UnityEngine.Debug.LogError(format_(tag, format, args));
        }

        public static void LogError(string tag, Exception ex)
        {
            UnityEngine.Debug.LogError(format_(tag, "{0}", new object[] { ex }));
        }

        // A message without arguments is printed as it is, so braces in it need no escaping.
        private static string format_(string tag, string format, object[] args)
        {
            string message = (args == null || args.Length == 0) ? format : string.Format(format, args);
            return "[" + tag + "] " + message;
        }
    }
}
