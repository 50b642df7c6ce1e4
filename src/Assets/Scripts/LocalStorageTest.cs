/*
 * Exercises the bucket-based local resource storage in a scene. Start sets up logging and loads
 * saved metadata for a streaming-folder reader and a "test" buckets storage. It then registers
 * bucket list "1" with an image, a text and an audio item, tidies and saves the storage, and logs
 * whether that bucket counts as downloaded. Load downloads the bucket and fills a Text, four
 * Images and an AudioSource from the local files, and PlaySound plays the clip. Start must run
 * before Load or PlaySound, since both storage fields are set only there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.Storage;
using TeldaRen;
using SpicyPixel.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class LocalStorageTest : MonoBehaviour
    {
        /// <summary>
        /// Needs at least four entries, because LoadLocalFileToUi writes a sprite into indexes 0 to
        /// 3.
        /// </summary>
        public Image[] Imgs;
        public Text Text;
        public AudioSource Source;

        private BucketsStorage bucketsStorage;
        /// <summary>
        /// Handed to the buckets storage at construction, so its metadata is loaded before that.
        /// </summary>
        private StreamingFolderStorageReader streamingFolderStorageReader;

        [UsedImplicitly]
        private void Start()
        {
            // Logger settings come first so every later storage call can log at Debug level.
            LLogger.Serializer = new JsonNetSerializer();
            LLogger.MinimalLogLevel = LogLevel.Debug;
            LLogger.CurrentProvider = new UnityLogProvider();
            
            streamingFolderStorageReader = new StreamingFolderStorageReader("resources_descriptions.txt");
            streamingFolderStorageReader.LoadMetaState();
            bucketsStorage = new BucketsStorage("test", streamingFolderStorageReader);
            bucketsStorage.LoadMetaState();
            
            // Items are looked up later by Name, so "text", "image" and "audio" must match the
            // names passed to GetReferenceItems.
            BucketList bucketList = new BucketList
            {
                Version = 1,
                Name = "1",
                Items = new List<ResourceItemData>
                {
                    new ResourceItemData
                    {
                        Hash = "5441B0427DC61813DAD9635F86A541FB",
                        Name = "image",
                        ContentType = "image/png",
                        RemotePath = "https://resources.example/android/ttt.png",
                    },
                    new ResourceItemData
                    {
                        Hash = "B33F51AB2B4F90287DDB4E4E6C86C251",
                        Name = "text",
                        ContentType = "text/plain",
                        RemotePath = "https://resources.example/android/ttt.txt",
                    },
                    new ResourceItemData
                    {
                        Hash = "59B09EFFB9879EFE5515BFBAE43BD4D0",
                        Name = "audio",
                        ContentType = "audio/mpeg",
                        RemotePath = "https://resources.example/android/bell.mp3",
                    },
                },
            };

            bucketsStorage.AddBucketList(bucketList);
            bucketsStorage.RemoveLoadedBucketList("1");
            bucketsStorage.CleanFileSystem();
            // Persists the metadata only after the changes above, so it holds their result.
            bucketsStorage.SaveMetaState();

            bool result = bucketsStorage.IsDownloadedBucket("1");
            LLogger.Current.Debug($"[] IsDownloadedBucket result {result}");
        }

        public void Load()
        {
            // Both continuations run on UnityTaskScheduler.Default because the first touches Unity
            // components. The second continuation reports any exception thrown while building the
            // UI, which the first never sees.
            bucketsStorage.DownloadBucket("1", null).ContinueWith(task =>
            {
                if (!task.IsFaulted)
                {
                    LLogger.Current.Debug("[] download done");
                    LoadLocalFileToUi();
                }
                else
                {
                    LLogger.Current.Error("[] ", task.Exception);
                }
            }, UnityTaskScheduler.Default).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    LLogger.Current.Error("[] ", task.Exception);
                }
            }, UnityTaskScheduler.Default);
        }

        private void LoadLocalFileToUi()
        {
            var version = bucketsStorage.ReferenceBuckets["1"].LoadedVersion;
            // First() throws when no item has the requested name, and that exception reaches the
            // second continuation in Load.
            List<ResourceItemData> itemsTxt = bucketsStorage.GetReferenceItems(version, "text");
            string path = bucketsStorage.GetPath(itemsTxt.First());
            Text.text = TalreBex.AssetsManagment.LocalResources.LoadText(path);

            List<ResourceItemData> itemsImg = bucketsStorage.GetReferenceItems(version, "image");
            path = bucketsStorage.GetPath(itemsImg.First());
            Texture2D texture = TalreBex.AssetsManagment.LocalResources.LoadTexture2D(path);
            // Four 512x512 cells in one row at y 1026, with x stepping by 513 (0, 513, 1026,
            // 1539), so the texture must be at least 2051 wide and 1538 tall. Pivot (1, 1) is each
            // sprite's top-right corner.
            Imgs[0].sprite = Sprite.Create(texture, new Rect(0, 1026, 512, 512), new Vector2(1, 1));
            Imgs[1].sprite = Sprite.Create(texture, new Rect(513, 1026, 512, 512), new Vector2(1, 1));
            Imgs[2].sprite = Sprite.Create(texture, new Rect(1026, 1026, 512, 512), new Vector2(1, 1));
            Imgs[3].sprite = Sprite.Create(texture, new Rect(1539, 1026, 512, 512), new Vector2(1, 1));
            
            List<ResourceItemData> itemsAudio = bucketsStorage.GetReferenceItems(version, "audio");
            path = bucketsStorage.GetPath(itemsAudio.First());
            // The clip is assigned in a callback, so Source.clip can still be null after "ui done"
            // is logged.
            TalreBex.AssetsManagment.LocalResources.LoadAudioClip(path).OkVoid(audioClip => { Source.clip = audioClip; });
            LLogger.Current.Debug("[] ui done");
        }

        public void PlaySound()
        {
            // Does nothing while the clip is missing or already playing, so repeated presses never
            // restart it.
            if (Source != null && !Source.isPlaying && Source.clip != null)
            {
                Source.Play();
            }
        }
    }
}
