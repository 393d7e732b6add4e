// Stand-in for UnityEngine.SystemInfo and the small engine enums: RuntimePlatform, LogType, SendMessageOptions.
namespace UnityEngine
{
    public sealed class SystemInfo
    {
        /// <summary>
        /// Fixed here; Unity reports the running device's operating system.
        /// </summary>
        public static string operatingSystem => "Android OS 4.4.2 / API-19";
        public static int systemMemorySize => 2048;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
