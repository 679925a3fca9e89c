// Stand-in for Unity's engine: Debug logging (one line each on Console.Out) and LogType.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogException(Exception exception)
        {
            // the message and, as Unity's console shows, where it was thrown (the first frames)
            string at = string.Join(" ", (exception.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => !l.StartsWith("at System.Reflection")).Take(3));
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message + (at.Length > 0 ? " " + at : ""), exception.StackTrace);
        }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }

        // nothing is drawn; kept for the callers
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Error ? "Error: " : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "";
            // Line breaks become " | ", so each log is one line of output, whereas Unity keeps a
            // message's line breaks.
            string line = (prefix + text).Replace("\r", "").Replace("\n", " | ");
            lock (typeof(Debug)) Console.Out.WriteLine(line);
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }
}
