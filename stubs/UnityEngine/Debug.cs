// Stand-in for UnityEngine.Debug: prints to the console and counts errors and exceptions for the tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Every line logged, with its kind ("Log", "Warning", "Error", "Exception").</summary>
        public static readonly List<string> history = new List<string>();
        public static int errorCount;
        public static bool echo = true;

        static void Write(string kind, object message)
        {
            string line = (kind == "Log" ? "" : kind + ": ") + (message == null ? "Null" : message.ToString());
            lock (history) history.Add(line);
            if (echo) Console.WriteLine(line);
        }

        public static void Log(object message) { Write("Log", message); }
        /// <summary>
        /// The context object is dropped here; Unity attaches it to the console entry so that
        /// selecting the message highlights that object.
        /// </summary>
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { errorCount++; Write("Error", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { errorCount++; Write("Exception", e); }
    }
}
