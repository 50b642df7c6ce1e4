// Stand-in for UnityEngine's PlayerPrefs (the engine is not here): the values are kept in
// PlayerPrefs.json under Application.persistentDataPath, written on every change, so they last
// between runs as on a device.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>Small values kept between runs.</summary>
    public static class PlayerPrefs
    {
        private static Stored stored;
        private static string loadedFrom;

        /// <summary>The file's content.</summary>
        private sealed class Stored
        {
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        /// <summary>The values of the current data folder, read from its file when the folder changed.</summary>
        private static Stored Values
        {
            get
            {
                if (loadedFrom != Application.persistentDataPath)
                {
                    loadedFrom = Application.persistentDataPath;
                    stored = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Stored>(File.ReadAllText(FilePath))
                        : new Stored();
                }
                return stored;
            }
        }

        /// <summary>The next use reads the file again (FrameLoop.Reset).</summary>
        internal static void Reload()
        {
            loadedFrom = null;
        }

        private static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }

        public static bool HasKey(string key)
        {
            return Values.Floats.ContainsKey(key) || Values.Strings.ContainsKey(key);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            float value;
            return Values.Floats.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values.Strings.Remove(key);
            Values.Floats[key] = value;
            Write();
        }

        /// <summary>"" when there is none.</summary>
        public static string GetString(string key)
        {
            string value;
            return Values.Strings.TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Values.Floats.Remove(key);
            Values.Strings[key] = value;
            Write();
        }

        public static void DeleteKey(string key)
        {
            Values.Floats.Remove(key);
            Values.Strings.Remove(key);
            Write();
        }

        public static void DeleteAll()
        {
            Values.Floats.Clear();
            Values.Strings.Clear();
            Write();
        }
    }
}
