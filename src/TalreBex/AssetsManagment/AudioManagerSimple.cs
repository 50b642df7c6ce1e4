/*
 * Holds a process-wide set of audio clips, downloaded by alias from a storage bucket, and serves
 * them as an IAudioClipProvider. It also offers shortcuts that play a stored clip through the
 * global AudioManager. InitSounds fills the dictionary, and a lookup returns null until the
 * matching download has finished.
 */
namespace TalreBex.AssetsManagment
{
    using UnityEngine;
    using BucketStorageUI;
    using System.Threading.Tasks;
    using System.Collections.Generic;

    public class AudioManagerSimple : IAudioClipProvider
    {
        /// <summary>
        /// Created lazily on first access to Instance.
        /// </summary>
        private static AudioManagerSimple instance;

        /// <summary>
        /// Maps alias to clip. It is filled by the continuations started in InitSounds.
        /// </summary>
        private readonly Dictionary<string, AudioClip> loadedAudio = new Dictionary<string, AudioClip>();

        public AudioManagerSimple()
        {
        }

        public static AudioManagerSimple Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AudioManagerSimple();
                }

                return instance;
            }
        }

        /// <summary>
        /// Replaces every clip held. The returned task waits on the downloads, not on the
        /// continuations that store the clips. An empty list completes at once.
        /// </summary>
        public Task InitSounds(List<string> audioAliases, string bucketName)
        {
            loadedAudio.Clear();
            var waitForAll = new Task[audioAliases.Count];

            for (int i = 0; i < audioAliases.Count; i++)
            {
                var audioKey = audioAliases[i];

                var task = BucketStorageManager.Instance.GetAudioClip(audioKey, bucketName);
                waitForAll[i] = task;

                // audioKey is declared inside the loop body, so each continuation stores its clip
                // under its own alias.
                TaskHelpersThen.OkVoid(task, audioClip => loadedAudio[audioKey] = audioClip);
            }

            return Task.WhenAll(waitForAll);
        }

        /// <summary>
        /// The cache flag has no effect; only clips already downloaded are returned.
        /// </summary>
        public AudioClip GetAudioClip(string audioName, bool cache = true)
        {
            if (loadedAudio.ContainsKey(audioName))
            {
                return loadedAudio[audioName];
            }

            return null;
        }

        /// <summary>
        /// Picks one key at random. Random.Range with ints excludes the upper bound, so any index
        /// from 0 to keys.Length - 1 can come up. An empty key list gives index 0, and keys[0] then
        /// throws.
        /// </summary>
        public AudioClip GetCMSClip(params string[] keys)
        {
            var index = Random.Range(0, keys.Length);
            var key = keys[index];

            if (loadedAudio.ContainsKey(key))
            {
                return loadedAudio[key];
            }

            return null;
        }

        public void PlayCMSClip(string key, float delay = 0f)
        {
            AudioClip sound = GetAudioClip(key);
            if (sound != null)
            {
                AudioGlobalManager.Instance.Audio.PlayEffect(sound, true, delay);
            }
        }

        /// <summary>
        /// Plays on the shared background source, looping, after the given delay.
        /// </summary>
        public void PlayCMSBackgroundClip(string key, float delay = 0f)
        {
            AudioClip sound = GetAudioClip(key);
            if (sound != null)
            {
                AudioGlobalManager.Instance.Audio.PlayBackground(sound, false, delay, true);
            }
        }

        public void ClearAudios()
        {
            loadedAudio.Clear();
        }
    }
}
