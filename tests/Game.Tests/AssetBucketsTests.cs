/*
 * Sets a temporary folder as the device's data folder and serves files from a LoopbackServer,
 * which records each request path. Bucket lists are then added to a BucketsStorage, and each
 * download is driven to completion with FrameLoop.RunUntil. The tests check the files on disk, the
 * saved meta state that a new storage instance reads back, the refetching and cleaning of files
 * across list versions, and failed downloads. The last test covers BucketStorageManager lookups
 * and BucketImage subscriptions, including a duplicate manager that destroys itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalreBex;
using TalreBex.BucketStorageUI;
using TalreBex.Storage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J19: bucket files downloaded into persistentDataPath and looked up by name.
    /// </summary>
    public class AssetBucketsTests
    {
        /// <summary>
        /// The request path becomes "/" + name + ".png", which matches the keys of the files
        /// dictionaries, for example "/logo.png" for the item "logo".
        /// </summary>
        private static ResourceItemData Item(string name, string hash, LoopbackServer server)
        {
            return new ResourceItemData { Name = name, Hash = hash, ContentType = "image/png", RemotePath = server.Url + name + ".png" };
        }

        [Fact]
        public void J19_ABucketsFilesAreDownloadedIntoPersistentDataAndFoundByName()
        {
            var folder = LoopbackServer.NewTempFolder();
            // The paths from GetPath are later combined with this folder, so it acts as the folder
            // the downloads land in.
            FrameLoop.Reset(folder);
            var files = new Dictionary<string, byte[]> { { "/logo.png", new byte[] { 1, 2, 3 } }, { "/back.png", new byte[] { 4, 5 } } };
            using (var server = new LoopbackServer(files))
            {
                var storage = new BucketsStorage("bi2", null);
                storage.LoadMetaState();
                storage.AddBucketList(new BucketList
                {
                    Version = 3,
                    Name = "bingo-lobby",
                    Items = new List<ResourceItemData> { Item("logo", "AB12", server), Item("back", "CD34", server) }
                });
                var progress = new DownloadBucketProgress();

                var task = storage.DownloadBucket("bingo-lobby", progress);

                // RunUntil steps frames until the task completes or the limit of 10 runs out, and
                // it returns whether the condition was met.
                Assert.True(FrameLoop.RunUntil(() => task.IsCompleted, 10));
                Assert.Null(task.Exception);
                // Progress reaches exactly 1 once both files are in.
                Assert.Equal(1f, ProgressHelper.GetProgress(progress));
                BucketStorageManager.Instance.Init(storage);
                var path = BucketStorageManager.Instance.GetPath("logo", "bingo-lobby");
                // GetPath returns a path relative to the data folder, and the bytes read there
                // must equal the served bytes.
                Assert.Equal(files["/logo.png"], File.ReadAllBytes(Path.Combine(folder, path)));

                // Once the meta state is saved, a fresh storage with the same name reports the
                // bucket as downloaded without fetching anything.
                storage.SaveMetaState();
                var restarted = new BucketsStorage("bi2", null);
                restarted.LoadMetaState();
                Assert.True(restarted.IsDownloadedBucket("bingo-lobby"));
            }
        }

        [Fact]
        public void J19_AFileIsFetchedOncePerHash_AndCleaningDropsTheFilesNoVersionLists()
        {
            var folder = LoopbackServer.NewTempFolder();
            FrameLoop.Reset(folder);
            var files = new Dictionary<string, byte[]> { { "/logo.png", new byte[] { 1 } }, { "/old.png", new byte[] { 2 } }, { "/new.png", new byte[] { 3 } } };
            using (var server = new LoopbackServer(files))
            {
                var storage = new BucketsStorage("bi2", null);
                var old = Item("old", "EE01", server);
                // "logo" keeps hash AB12 in version 2, and "old" appears only in this version.
                storage.AddBucketList(new BucketList { Version = 1, Name = "popups", Items = new List<ResourceItemData> { Item("logo", "AB12", server), old } });
                var first = storage.DownloadBucket("popups", null);
                Assert.True(FrameLoop.RunUntil(() => first.IsCompleted, 10));

                storage.RemoveLoadedBucketList("popups");
                storage.AddBucketList(new BucketList { Version = 2, Name = "popups", Items = new List<ResourceItemData> { Item("logo", "AB12", server), Item("new", "FF02", server) } });
                // Cleaning runs after version 2 is added, so only files that no current list names
                // are dropped, "old" among them.
                storage.CleanFileSystem();
                var second = storage.DownloadBucket("popups", null);
                Assert.True(FrameLoop.RunUntil(() => second.IsCompleted, 10));

                Assert.Null(second.Exception);
                // Each path is requested once: "logo" is not fetched again because its hash did
                // not change, "old" is fetched only by the first download, and "new" only by the
                // second.
                Assert.Equal(new[] { "/logo.png", "/new.png", "/old.png" }, server.Requests.Select(r => r.Key).OrderBy(p => p));
                Assert.False(File.Exists(Path.Combine(folder, storage.GetPath(old))));
                Assert.True(storage.IsDownloadedBucket("popups"));
            }
        }

        [Fact]
        public void J19_AFailedFileFailsTheDownload_AndTheBucketStaysNotLoaded()
        {
            FrameLoop.Reset(LoopbackServer.NewTempFolder());
            // The server has no files, so the request for "missing" fails.
            using (var server = new LoopbackServer())
            {
                var storage = new BucketsStorage("bi2", null);
                storage.AddBucketList(new BucketList { Version = 1, Name = "popups", Items = new List<ResourceItemData> { Item("missing", "AA00", server) } });

                var task = storage.DownloadBucket("popups", null);

                Assert.True(FrameLoop.RunUntil(() => task.IsCompleted, 10));
                Assert.True(task.IsFaulted);
                Assert.False(storage.IsDownloadedBucket("popups"));
                // The failure leaves no version recorded as loaded.
                Assert.Null(storage.ReferenceBuckets["popups"].LoadedVersion);
            }
        }

        [Fact]
        public void J19_ASecondManagerDestroysItself_AndImagesStillLeaveTheFirst()
        {
            FrameLoop.Reset(LoopbackServer.NewTempFolder());
            using (var server = new LoopbackServer(new Dictionary<string, byte[]> { { "/logo.png", new byte[] { 1, 2, 3 } } }))
            {
                var storage = new BucketsStorage("bi2", null);
                storage.AddBucketList(new BucketList { Version = 1, Name = "popups", Items = new List<ResourceItemData> { Item("logo", "AB12", server) } });
                var task = storage.DownloadBucket("popups", null);
                Assert.True(FrameLoop.RunUntil(() => task.IsCompleted, 10));
                var manager = BucketStorageManager.Instance;
                manager.Init(storage);
                // The file is no decodable image, so the image is subscribed without a sprite.
                var logo = new GameObject("Logo", typeof(RectTransform), typeof(Image)).AddComponent<BucketImage>();
                logo.ImageName = "logo";
                logo.BucketName = "popups";
                logo.UpdateOnChange = true;
                // One frame lets the BucketImage start and subscribe to the manager.
                FrameLoop.Step();
                Assert.True(manager.IsSubscribed(logo));

                // A scene bringing its own manager: the copy destroys itself in Awake.
                new GameObject("BucketStorageUI").AddComponent<BucketStorageManager>();
                // Destroying the duplicate manager does not set the quitting flag, so the first
                // manager still removes the destroyed image's subscription below.
                Assert.False(BucketStorageManager.IsQuitting);
                Object.DestroyImmediate(logo.gameObject);
                Assert.False(manager.IsSubscribed(logo));
            }
        }
    }
}
