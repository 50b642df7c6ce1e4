// Stand-in for UnityEngine's Screen, SleepTimeout, SystemInfo, Input and Random (the engine is
// not here): a fixed portrait screen, no keys or touches, the device id kept in a file of the data
// folder, and Unity's random ranges.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>Screen orientations.</summary>
    public enum ScreenOrientation
    {
        Portrait = 1
    }

    /// <summary>Values of Screen.sleepTimeout.</summary>
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>The display: a 1080x1920 portrait screen.</summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>Facts about the device.</summary>
    public static class SystemInfo
    {
        /// <summary>Made once per data folder and kept in a file there.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "UnityPlayer.deviceUniqueIdentifier");
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(file).Trim();
            }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }
    }

    /// <summary>Keys of the keyboard.</summary>
    public enum KeyCode
    {
        Escape = 27,
        A = 97
    }

    /// <summary>The stage of a touch.</summary>
    public enum TouchPhase
    {
        Began = 0,
        Ended = 3
    }

    /// <summary>A finger on the screen.</summary>
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Keyboard and touch input: there is none here.</summary>
    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }

    /// <summary>Random numbers.</summary>
    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>min inclusive, max exclusive (max when they are equal).</summary>
        public static int Range(int min, int max)
        {
            lock (random)
            {
                return max <= min ? min : random.Next(min, max);
            }
        }
    }
}
