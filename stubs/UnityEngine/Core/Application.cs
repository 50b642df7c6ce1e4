// Stand-in for UnityEngine's Application and RuntimePlatform (the engine is not here): an Android
// player, the phone the game is built for, whose data folders the host or a test chooses; Quit
// stops the frame loop.
using System.IO;

namespace UnityEngine
{
    /// <summary>Platforms the player can run on.</summary>
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
        WebGLPlayer = 17
    }

    /// <summary>The running player.</summary>
    public static class Application
    {
        private static string dataFolder;

        /// <summary>A listener of the log.</summary>
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool runInBackground { get; set; }

        public static int targetFrameRate { get; set; }

        /// <summary>Set by the host or a test; by default a folder under the temp dir.</summary>
        public static string persistentDataPath
        {
            get { return dataFolder ?? (dataFolder = Path.Combine(Path.GetTempPath(), "UnityPlayer", "PersistentData")); }
            set { dataFolder = value; }
        }

        /// <summary>The folder beside persistentDataPath named StreamingAssets.</summary>
        public static string streamingAssetsPath
        {
            get { return Beside("StreamingAssets"); }
        }

        /// <summary>A folder beside persistentDataPath (Resources.Load looks in "Resources").</summary>
        internal static string Beside(string folder)
        {
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(persistentDataPath).TrimEnd(Path.DirectorySeparatorChar)), folder);
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>
        /// Sets the quit flag that ends the frame loop and sends OnApplicationPause(true), then
        /// OnApplicationQuit, as a device does when the app is closed.
        /// </summary>
        public static void Quit()
        {
            FrameLoop.Quit = true;
            foreach (var behaviour in FrameLoop.Behaviours())
            {
                behaviour.Send("OnApplicationPause", true);
            }
            foreach (var behaviour in FrameLoop.Behaviours())
            {
                behaviour.Send("OnApplicationQuit");
            }
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
