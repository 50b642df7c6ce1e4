/*
 * Supplies audio clips from the bundle named "audio", loaded through BundleManager, and keeps an
 * optional cache of clips by name. CacheBundle must have completed before the synchronous
 * GetAudioClip is used on an uncached name, because that path reads the bundle field directly.
 * LoadAudioClip awaits CacheBundle itself before loading.
 */
namespace TalreBex.AssetsManagment.Bundle
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using UnityEngine;

    public class BundleAudioClipProvider : IAudioClipProvider
    {
        private readonly Dictionary<string, AudioClip> cachedAudioClips = new Dictionary<string, AudioClip>();

        private Bundle audioBundle;

        public BundleAudioClipProvider()
        {
        }

        public Task CacheBundle()
        {
            if (!this.IsBundleLoaded())
            {
                return BundleManager.LoadBundle("audio")
                                    .OkVoid(task => this.audioBundle = task.Result);
            }

            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Checks both the field and the static Bundle registry, so the bundle is fetched again
        /// once it is no longer registered.
        /// </summary>
        private bool IsBundleLoaded()
        {
            return this.audioBundle != null && Bundle.IsLoaded(this.audioBundle.Name);
        }

        private AudioClip LoadAssetSync(string audioName)
        {
            return this.audioBundle.AssetBundle.LoadAsset<AudioClip>(audioName);
        }

        private Task<AudioClip> LoadAssetAsync(string audioName)
        {
            return ObjectBundle.LoadAsset<AudioClip>(this.audioBundle, audioName);
        }

        /// <summary>
        /// A cached name returns an already completed task. Otherwise the bundle is ensured first
        /// and the asset is loaded asynchronously; the result is stored under its name only when
        /// cache is true.
        /// </summary>
        public Task<AudioClip> LoadAudioClip(string audioName, bool cache = true)
        {
            if (this.cachedAudioClips.ContainsKey(audioName))
            {
                return Task.FromResult(this.cachedAudioClips[audioName]);
            }

            return this.CacheBundle().OkTaskResult(() => this.LoadAssetAsync(audioName).OkResult(task =>
            {
                if (cache)
                {
                    this.cachedAudioClips[audioName] = task.Result;
                }

                return task.Result;
            }));
        }

        /// <summary>
        /// Loads synchronously from the bundle. With cache true the result is stored, so later
        /// calls and IsAudioClipLoaded see it.
        /// </summary>
        public AudioClip GetAudioClip(string audioName, bool cache = true)
        {
            if (this.cachedAudioClips.ContainsKey(audioName))
            {
                AudioClip result = this.cachedAudioClips[audioName];
                return result;
            }

            AudioClip audioClip = this.LoadAssetSync(audioName);

            if (cache)
            {
                this.cachedAudioClips.Add(audioName, audioClip);
            }

            return audioClip;
        }

        public bool IsAudioClipLoaded(string audioName)
        {
            return this.cachedAudioClips.ContainsKey(audioName);
        }

        /// <summary>
        /// Only forgets the cached reference; names that are not cached are ignored.
        /// </summary>
        public void ClearCacheAudioClip(string audioName)
        {
            if (this.cachedAudioClips.ContainsKey(audioName))
            {
                this.cachedAudioClips.Remove(audioName);
            }
        }

        public void ClearCacheAudioClip(List<string> audioNames)
        {
            for (int i = 0; i < audioNames.Count; i++)
            {
                this.ClearCacheAudioClip(audioNames[i]);
            }
        }
    }
}
