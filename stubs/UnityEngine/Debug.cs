// Stand-in for UnityEngine.Debug: every log line goes to the console (stdout), warnings and errors marked.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        static readonly object gate = new object();

        public static void Log(object message) => Write("", message, LogType.Log, null);
        public static void LogWarning(object message) => Write("[W] ", message, LogType.Warning, null);
        public static void LogError(object message) => Write("[E] ", message, LogType.Error, null);
        public static void LogException(Exception exception)
        {
            string at = exception.StackTrace?.Split('\n')[0].Trim();
            Write("[E] ", exception.GetType().Name + ": " + exception.Message + (at != null ? " (" + at + ")" : ""), LogType.Exception, exception.StackTrace);
        }

        /// <summary>
        /// Unity sends log lines to its own console and log file, without these [W] and [E] marks.
        /// </summary>
        static void Write(string mark, object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (gate)
            {
                Console.Out.WriteLine(mark + text);
                Console.Out.Flush();
            }
            Engine.OnLog?.Invoke(mark + text);
            Application.Logged(text, stackTrace ?? "", type);
        }
    }
}
