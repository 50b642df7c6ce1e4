using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Game;
using Assets.Scripts.UI;
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.Audio;

namespace Host
{
    /// <summary>
    /// The start: does Unity's part and no more. It opens the loading scene (its LoadingCanvas and
    /// the sound host with its mixer) on a data folder of its own, with the game's override
    /// settings pointing every address at this machine, and runs the frame loop for a while,
    /// printing the game's log.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var dataFolder = Path.Combine(Path.GetTempPath(), "game-host");
            Directory.CreateDirectory(dataFolder);
            Console.WriteLine("Data folder (Application.persistentDataPath): " + dataFolder);
            FrameLoop.RealTime = true;
            FrameLoop.Reset(dataFolder);
            OverrideSettings.Set(new OverrideSettings
            {
                UseLeftCount = 1,
                UrlList = new List<string> { "http://127.0.0.1:8080/api" },
                DefaultLogUrl = "http://127.0.0.1:8080/api/logs_api/set",
                LogProviderType = "UnityLogProvider"
            });

            FrameLoop.Post(OpenLoadingScene);
            FrameLoop.RunFor(3);
            Console.WriteLine("The loading scene waits for its screen containers, which are not in the repository.");
            return 0;
        }

        /// <summary>
        /// What the loading scene holds: the sound host with its mixer, then the LoadingCanvas,
        /// whose Start runs on the next frame.
        /// </summary>
        public static void OpenLoadingScene()
        {
            var sound = new GameObject("AudioGlobalManager");
            sound.SetActive(false);
            sound.AddComponent<AudioGlobalManager>().AudioMixer = new AudioMixer("Background", "Voice", "Effect");
            sound.SetActive(true);
            new GameObject("LoadingCanvas").AddComponent<LoadingCanvas>();
        }
    }
}
