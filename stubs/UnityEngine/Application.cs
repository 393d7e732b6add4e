// Stand-in for UnityEngine.Application: an Android player with its data folders, level loads, Quit and the log callback.
using System.IO;

namespace UnityEngine
{
    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback logCallback;
        static bool inCallback;

        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string dataPath => Engine.DataPath;
        public static string streamingAssetsPath => Path.Combine(Engine.DataPath, "StreamingAssets");
        public static string persistentDataPath => Folder(Engine.PersistentDataPath);
        public static string temporaryCachePath => Folder(Engine.TemporaryCachePath);
        public static int targetFrameRate { get; set; } = -1;

        static string Folder(string path) { Directory.CreateDirectory(path); return path; }

        // The level loads at the end of the frame: what is not kept goes, then the Player builds the scene.
        public static void LoadLevel(string name) => Engine.pendingLevel = name;

        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }

        public static void RegisterLogCallback(LogCallback handler) => logCallback = handler;

        internal static void Logged(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = logCallback;
            if (cb == null || inCallback) return;
            inCallback = true;
            try { cb(condition, stackTrace, type); } finally { inCallback = false; }
        }

        internal static void Forget() { logCallback = null; targetFrameRate = -1; }
    }
}
