// Stand-in for UnityEngine.Debug: each log call prints one line to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        /// <summary>
        /// No context-object overloads here, unlike Unity's Log(message, context).
        /// </summary>
        public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.Out.WriteLine("[warning] " + Text(message)); }
        public static void LogError(object message) { Console.Out.WriteLine("[error] " + Text(message)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
    }
}
