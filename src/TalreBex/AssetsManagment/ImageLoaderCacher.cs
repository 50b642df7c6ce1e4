/*
 * Caches sprite downloads by URL in memory so that repeated or concurrent requests for the same
 * URL share one TaskCompletionSource. urlList keeps the URLs from least to most recently
 * requested. Clean trims older completed entries after each new URL is added. Failed downloads are
 * removed from the cache so a later Load tries again.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using SpicyPixel.Threading.Tasks;

namespace TalreBex.AssetsManagment
{
    public  class ImageLoaderCacher
    {
        /// <summary>
        /// Entries are added before their download finishes, so callers that ask while it is in
        /// flight get the same pending task.
        /// </summary>
        private readonly Dictionary<string, TaskCompletionSource<Sprite>> memoryCache = new Dictionary<string, TaskCompletionSource<Sprite>>();
        /// <summary>
        /// Recency order: a cache hit moves its URL to the end.
        /// </summary>
        private readonly List<string> urlList = new List<string>(); 
        

        public Task<Sprite> Load(string url)
        {
            if (memoryCache.ContainsKey(url))
            {
                urlList.Remove(url);
                urlList.Add(url);
                return memoryCache[url].Task;
            }
            var tcs = new TaskCompletionSource<Sprite>();
            urlList.Add(url);
            memoryCache.Add(url, tcs);
            Clean();
            // The continuation runs on the Unity task scheduler, so changes to the cache happen on
            // the Unity thread.
            ImageWwwLoader.Load(url).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    tcs.TrySetException(task.Exception.Flatten());
                    if (memoryCache.ContainsKey(url))
                    {
                        urlList.Remove(url);
                        memoryCache.Remove(url);
                    }
                }
                else
                {
                    tcs.TrySetResult(task.Result);
                }
            }, UnityTaskScheduler.Default);

            return tcs.Task;
        }

        /// <summary>
        /// Walks from the newest URL to the oldest, counting completed entries. Once more than ten
        /// have been counted, that entry and every older one is removed, whether finished or not.
        /// For example, with twelve completed entries, the two oldest are dropped.
        /// </summary>
        private void Clean()
        {
            var cleanCount = 0;
            var delList = new List<string>();
            for (int i = urlList.Count - 1; i >= 0; i--)
            {
                if (memoryCache[urlList[i]].Task.IsCompleted)
                {
                    cleanCount++;
                }
                if (cleanCount > 10)
                {
                    delList.Add(urlList[i]);
                }
            }
           
            for (int i = 0; i < delList.Count; i++)
            {
                var url = delList[i];
                urlList.Remove(url);
                memoryCache.Remove(url);
            }
        }
    }
}
