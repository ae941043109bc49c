// Stand-in for UnityEngine.Debug (Unity 4): lines go to the console (unless Host.Quiet) and to Host.Logged;
// warnings start with "Warning: ", errors (and scripts' exceptions) with "Error: ".
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Host.Write(Text(message)); }
        public static void LogWarning(object message) { Host.Write("Warning: " + Text(message)); }
        public static void LogError(object message) { Host.Write("Error: " + Text(message)); }
        internal static void LogException(Exception e) { Host.Write("Error: " + e); }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
