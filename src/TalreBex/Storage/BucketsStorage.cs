using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SpicyPixel.Threading.Tasks;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using UnityEngine;

namespace TalreBex.Storage
{
    /// <summary>
    /// A download cache of named file lists (buckets). Files are stored once per content hash
    /// under persistentDataPath/name/items, so a file shared by buckets or versions is fetched
    /// once. Each bucket has a target version (the list last added) and a loaded version (the
    /// list whose files were last all downloaded); images and sounds are looked up in the loaded
    /// one. The buckets are kept in persistentDataPath/name/meta.json by SaveMetaState. A file is
    /// taken from the storage reader when it has it (files shipped with the game), otherwise
    /// downloaded from its RemotePath.
    /// </summary>
    public class BucketsStorage
    {
        public class ReferenceBucket
        {
            public BucketList LoadedVersion { get; set; }
            public BucketList TargetVersion { get; set; }
        }

        private readonly IStorageReader storageReader;
        private readonly FileSaver fileSaver;
        private readonly string metaStatePath;

        public BucketsStorage(string name, IStorageReader storageReader)
        {
            this.storageReader = storageReader;
            fileSaver = new FileSaver(name);
            metaStatePath = Path.Combine(name, "meta.json");
            ReferenceBuckets = new Dictionary<string, ReferenceBucket>();
        }

        public Dictionary<string, ReferenceBucket> ReferenceBuckets { get; private set; }

        public void LoadMetaState()
        {
            var json = LocalResources.LoadText(metaStatePath);
            ReferenceBuckets = string.IsNullOrEmpty(json)
                ? new Dictionary<string, ReferenceBucket>()
                : JsonConvert.DeserializeObject<Dictionary<string, ReferenceBucket>>(json);
        }

        public void SaveMetaState()
        {
            LocalResources.SaveText(metaStatePath, JsonConvert.SerializeObject(ReferenceBuckets));
        }

        /// <summary>
        /// Makes the list its bucket's target version; its files are fetched by DownloadBucket.
        /// </summary>
        public void AddBucketList(BucketList bucketList)
        {
            ReferenceBucket bucket;
            if (!ReferenceBuckets.TryGetValue(bucketList.Name, out bucket))
            {
                bucket = new ReferenceBucket();
                ReferenceBuckets.Add(bucketList.Name, bucket);
            }
            bucket.TargetVersion = bucketList;
        }

        /// <summary>
        /// Forgets the bucket's loaded version, so its files are no longer in use unless the
        /// target version has them too.
        /// </summary>
        public void RemoveLoadedBucketList(string name)
        {
            ReferenceBucket bucket;
            if (ReferenceBuckets.TryGetValue(name, out bucket))
            {
                bucket.LoadedVersion = null;
            }
        }

        /// <summary>
        /// True when the loaded version is the target version.
        /// </summary>
        public bool IsDownloadedBucket(string name)
        {
            ReferenceBucket bucket;
            if (!ReferenceBuckets.TryGetValue(name, out bucket))
            {
                return false;
            }
            return bucket.LoadedVersion != null && bucket.TargetVersion != null
                   && bucket.LoadedVersion.Version == bucket.TargetVersion.Version;
        }

        /// <summary>
        /// Fetches, one after another, the target version's files that are not stored yet, then
        /// makes it the loaded version. progress (may be null) counts the distinct files, those
        /// already stored being done from the start. An unknown bucket fails.
        /// </summary>
        public Task DownloadBucket(string name, IProgress progress)
        {
            progress = progress ?? new DownloadBucketProgress();
            ReferenceBucket bucket;
            if (!ReferenceBuckets.TryGetValue(name, out bucket) || bucket.TargetVersion == null)
            {
                return new Exception(string.Format("[BucketsStorage] DownloadBucket: no bucket list '{0}'", name)).ToTask();
            }
            var target = bucket.TargetVersion;
            var hashes = new HashSet<string>();
            var missingItems = new List<ResourceItemData>();
            foreach (var item in target.Items)
            {
                var hash = GetFileName(item);
                if (hashes.Add(hash) && !fileSaver.IsExists(hash))
                {
                    missingItems.Add(item);
                }
            }
            var allItemsCount = hashes.Count;
            var doneItemsCount = allItemsCount - missingItems.Count;
            progress.Set(allItemsCount, doneItemsCount, 0);

            Task task = Task.FromResult<object>(null);
            foreach (var item in missingItems)
            {
                var missingItem = item;
                task = task.OkTaskVoid(() =>
                {
                    progress.Set(allItemsCount, doneItemsCount, 1);
                    return DownloadListItem(missingItem);
                }).OkVoid(() =>
                {
                    doneItemsCount += 1;
                    progress.Set(allItemsCount, doneItemsCount, 0);
                });
            }
            return task.OkVoid(() =>
            {
                bucket.LoadedVersion = target;
            });
        }

        /// <summary>
        /// Stores one file unless it is stored already.
        /// </summary>
        public Task DownloadListItem(ResourceItemData item)
        {
            var fileName = GetFileName(item);
            if (fileSaver.IsExists(fileName))
            {
                return Task.FromResult<object>(null);
            }
            Task<byte[]> raw;
            if (storageReader != null && storageReader.IsExists(item))
            {
                raw = storageReader.GetRaw(item);
            }
            else
            {
                var loader = new ItemLoader();
                raw = UnityThread.Factory.StartNew(loader.Download(item.RemotePath)).OkResult(task => loader.Raw);
            }
            return raw.OkVoid(bytes => fileSaver.Save(fileName, bytes));
        }

        /// <summary>
        /// Deletes the stored files that neither the loaded nor the target version of any bucket
        /// lists, and those an interrupted save left.
        /// </summary>
        public void CleanFileSystem()
        {
            fileSaver.CleanTempFiles();
            var usedFiles = new HashSet<string>();
            foreach (var bucket in ReferenceBuckets.Values)
            {
                foreach (var version in new[] { bucket.LoadedVersion, bucket.TargetVersion })
                {
                    if (version == null)
                    {
                        continue;
                    }
                    foreach (var item in version.Items)
                    {
                        usedFiles.Add(GetFileName(item));
                    }
                }
            }
            foreach (var file in fileSaver.GetFiles())
            {
                if (!usedFiles.Contains(file))
                {
                    fileSaver.Delete(file);
                }
            }
        }

        /// <summary>
        /// The items of a version with the given name; null for no version.
        /// </summary>
        public List<ResourceItemData> GetReferenceItems(BucketList version, string name)
        {
            if (version == null)
            {
                return null;
            }
            return version.Items.FindElements(item => item.Name == name);
        }

        /// <summary>
        /// Where the item's file is stored, relative to persistentDataPath as LocalResources takes
        /// it.
        /// </summary>
        public string GetPath(ResourceItemData item)
        {
            return fileSaver.GetRelativeFromPersistentDataPath(GetFileName(item));
        }

        private static string GetFileName(ResourceItemData item)
        {
            return item.Hash.ToLowerInvariant();
        }

        private class ItemLoader
        {
            public byte[] Raw;

            public IEnumerator Download(string url)
            {
                var www = new WWW(url);
                while (!www.isDone)
                {
                    yield return null;
                }
                if (!string.IsNullOrEmpty(www.error))
                {
                    throw new Exception(string.Format("BucketsStorage WWW {0} raise error {1}", url, www.error));
                }
                Raw = www.bytes;
            }
        }
    }
}
