// Stand-in for UnityEngine.Debug (Unity engine): logs go to standard error, so that standard
// output stays the console's.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where the log goes; standard error unless a test sets it.</summary>
        public static System.IO.TextWriter output = Console.Error;
        public static bool logEnabled = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
        static void Write(string kind, object message) { if (logEnabled || kind != "") output.WriteLine(kind + message); }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("", message); }
        public static void LogWarning(object message, Object context) { Write("", message); }
        public static void LogError(object message) { Write("[error] ", message); }
        public static void LogError(object message, Object context) { Write("[error] ", message); }
        public static void LogException(Exception e) { Write("[exception] ", e); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void Break() { }
    }
}
