/*
 * Pools Unity AudioSources and routes them to the mixer groups named Background, Voice and Effect.
 * The constructor builds poolSize + 3 sources. The first three become the shared Background, Voice
 * and Effect sources that the Play* methods use, and the rest are lent out through
 * TryGetAudioSource and returned with ReleaseAudioSource. Clips are fetched by name from the
 * injected IAudioClipProvider, and volumes are written to the mixer's exposed parameters in
 * decibels. Named AudioInstance objects are kept in a dictionary and ticked by Update, and the
 * callback handed to each one raises an EventHub event.
 */
namespace TalreBex.AssetsManagment
{
    using System;
    using System.Collections.Generic;

    using TalreBex.Event;

    using UnityEngine;
    using UnityEngine.Audio;

    /// <summary>
    /// This is a plain class rather than a MonoBehaviour, so Unity does not call Update here; its
    /// owner has to call it to tick the audio instances.
    /// </summary>
    public class AudioManager
    {
        /// <summary>
        /// Sources ready to be lent out. They are taken from index 0 and returned to the end, so
        /// reuse is first-in first-out.
        /// </summary>
        private readonly List<AudioSource> freeAudioSourcePool = new List<AudioSource>();
        /// <summary>
        /// Sources currently lent out. ReleaseAudioSource accepts only sources in this list, and
        /// StopAllPlayersInUse stops each of them.
        /// </summary>
        private readonly List<AudioSource> inUseAudioSourcePool = new List<AudioSource>();

        private readonly IAudioClipProvider audioClipProvider;

        private readonly AudioMixer mainAudioMixer;

        /// <summary>
        /// Every source gets its own GameObject, parented under parentObject when one is given.
        /// Example: poolSize 10 creates 13 objects, PoolAudio0 to PoolAudio12; indices 0 to 2
        /// become the shared sources and 3 to 12 form the free pool. The mixer must contain the
        /// three groups looked up in GetMixerGroup, or the indexing there throws.
        /// </summary>
        public AudioManager(AudioMixer mainAudioMixer, IAudioClipProvider audioClipProvider, int poolSize = 10, Transform parentObject = null)
        {
            this.mainAudioMixer = mainAudioMixer;
            this.audioClipProvider = audioClipProvider;

            for (int i = 0; i < (poolSize + 3); i++)
            {
                var go = new GameObject { name = "PoolAudio" + i };
                var audio = go.AddComponent<AudioSource>();
                if (parentObject != null)
                {
                    go.transform.SetParent(parentObject);
                }

                // Indices 0, 1 and 2 are fixed to Background, Voice and Effect. Their mixer group
                // is set once here and is not reassigned anywhere else in this class.
                switch (i)
                {
                    case 0:
                        {
                            AudioMixerGroup group = this.GetMixerGroup(AudioType.Background);
                            audio.outputAudioMixerGroup = group;

                            this.BackgroundAudioSource = audio;

                            break;
                        }

                    case 1:
                        {
                            AudioMixerGroup group = this.GetMixerGroup(AudioType.Voice);
                            audio.outputAudioMixerGroup = group;

                            this.VoiceAudioSource = audio;

                            break;
                        }

                    case 2:
                        {
                            AudioMixerGroup group = this.GetMixerGroup(AudioType.Effect);
                            audio.outputAudioMixerGroup = group;

                            this.EffectAudioSource = audio;

                            break;
                        }

                    default:
                        this.freeAudioSourcePool.Add(audio);

                        break;
                }
            }
        }

        public AudioSource BackgroundAudioSource { get; private set; }

        public AudioSource VoiceAudioSource { get; private set; }

        public AudioSource EffectAudioSource { get; private set; }

        /// <summary>
        /// Returns the first group whose path matches the name. FindMatchingGroups yields an array,
        /// so a mixer with no match makes [0] throw IndexOutOfRangeException. Any type other than
        /// Background or Voice maps to Effect.
        /// </summary>
        private AudioMixerGroup GetMixerGroup(AudioType audioType)
        {
            AudioMixerGroup result;

            switch (audioType)
            {
                case AudioType.Background:
                    result = this.mainAudioMixer.FindMatchingGroups("Background")[0];
                    break;

                case AudioType.Voice:
                    result = this.mainAudioMixer.FindMatchingGroups("Voice")[0];
                    break;

                default:
                    result = this.mainAudioMixer.FindMatchingGroups("Effect")[0];
                    break;
            }

            return result;
        }

        /// <summary>
        /// Sources that are unknown or already released are ignored, so a second release does
        /// nothing. Loop, clip and mixer group are cleared, so the next borrower starts from
        /// defaults and gets its group from TryGetAudioSource(AudioType).
        /// </summary>
        public void ReleaseAudioSource(AudioSource audioSource)
        {
            if (!inUseAudioSourcePool.Contains(audioSource))
            {
                return;
            }

            audioSource.loop = false;
            audioSource.clip = null;
            audioSource.outputAudioMixerGroup = null;

            inUseAudioSourcePool.Remove(audioSource);
            freeAudioSourcePool.Add(audioSource);
        }

        /// <summary>
        /// Only pooled sources that are lent out are stopped; the three shared sources keep
        /// playing.
        /// </summary>
        public void StopAllPlayersInUse()
        {
            foreach (AudioSource source in inUseAudioSourcePool)
            {
                source.Stop();
            }
        }

        /// <summary>
        /// Never returns null. When the free list is empty, it logs an error and grows the pool by
        /// one new source, parented like the shared Background source. That source stays in the
        /// pool after it is released.
        /// </summary>
        private AudioSource TryGetAudioSource()
        {
            if (this.freeAudioSourcePool.Count <= 0)
            {
                TeldaRen.LLogger.Current.Error("[AudioManager] No available AudioSources in pool");

                var go = new GameObject { name = "PoolAudio" };
                AudioSource audioSource = go.AddComponent<AudioSource>();
                go.transform.SetParent(this.BackgroundAudioSource.transform.parent);

                this.freeAudioSourcePool.Add(audioSource);
            }

            var source = this.freeAudioSourcePool[0];
            this.freeAudioSourcePool.RemoveAt(0);
            this.inUseAudioSourcePool.Add(source);

            return source;
        }

        /// <summary>
        /// Borrows a source and routes it to the group for audioType. The caller holds it until it
        /// calls ReleaseAudioSource.
        /// </summary>
        public AudioSource TryGetAudioSource(AudioType audioType)
        {
            var audioSource = this.TryGetAudioSource();
            if (audioSource == null)
            {
                return null;
            }

            AudioMixerGroup group = this.GetMixerGroup(audioType);
            audioSource.outputAudioMixerGroup = group;

            return audioSource;
        }

        public AudioSource TryGetAudioSource(AudioClip audioClip, AudioType audioType)
        {
            AudioSource audioSource = this.TryGetAudioSource(audioType);
            if (audioSource == null)
            {
                return null;
            }

            audioSource.clip = audioClip;

            return audioSource;
        }

        /// <summary>
        /// Returns null without borrowing when the provider has no clip for the name, so nothing
        /// needs releasing in that case.
        /// </summary>
        public AudioSource TryGetAudioSource(string audioName, AudioType audioType, bool cache = false)
        {
            AudioClip audioClip = this.audioClipProvider.GetAudioClip(audioName, cache);

            return audioClip != null ? this.TryGetAudioSource(audioClip, audioType) : null;
        }

        private AudioSource GetSharedAudioSource(AudioType audioType)
        {
            AudioSource audioSource;
            switch (audioType)
            {
                case AudioType.Background:
                    audioSource = this.BackgroundAudioSource;
                    break;

                case AudioType.Voice:
                    audioSource = this.VoiceAudioSource;
                    break;

                default:
                    audioSource = this.EffectAudioSource;
                    break;
            }

            return audioSource;
        }

        /// <summary>
        /// All plays of one type share a single source. With once set, PlayOneShot overlays the
        /// clip and ignores delaySeconds and loop. Otherwise the clip replaces whatever the source
        /// was playing. A delay within 0.00001 of zero starts at once; any other delay goes to
        /// PlayDelayed.
        /// </summary>
        public void PlayShared(AudioClip audioClip, AudioType audioType, bool once = false, float delaySeconds = 0.0f, bool loop = false)
        {
            AudioSource audioSource = this.GetSharedAudioSource(audioType);

            if (once)
            {
                audioSource.PlayOneShot(audioClip);
            }
            else
            {
                audioSource.clip = audioClip;
                audioSource.loop = loop;

                if (Math.Abs(delaySeconds) < 0.00001)
                {
                    audioSource.Play();
                }
                else
                {
                    audioSource.PlayDelayed(delaySeconds);
                }
            }
        }

        public void PlayEffect(AudioClip audioClip, bool once = false, float delaySeconds = 0.0f, bool loop = false)
        {
            this.PlayShared(audioClip, AudioType.Effect, once, delaySeconds, loop);
        }

        public void PlayBackground(AudioClip audioClip, bool once = false, float delaySeconds = 0.0f, bool loop = false)
        {
            this.PlayShared(audioClip, AudioType.Background, once, delaySeconds, loop);
        }

        public void PlayVoice(AudioClip audioClip, bool once = false, float delaySeconds = 0.0f, bool loop = false)
        {
            this.PlayShared(audioClip, AudioType.Voice, once, delaySeconds, loop);
        }

        /// <summary>
        /// Returns false and plays nothing when the provider has no clip for the name. Unlike the
        /// other name-based calls, cache defaults to true here.
        /// </summary>
        public bool TryPlayShared(string audioName, AudioType audioType, bool cache = true, bool once = false, float delaySeconds = 0.0f, bool loop = false)
        {
            AudioClip audioClip = this.audioClipProvider.GetAudioClip(audioName, cache);
            if (audioClip == null)
            {
                return false;
            }

            this.PlayShared(audioClip, audioType, once, delaySeconds, loop);

            return true;
        }

        public bool TryPlayEffect(string audioName, bool cache = false, bool sync = false, float loopEndTime = 0.0f, bool fadeOut = false)
        {
            return this.TryPlayShared(audioName, AudioType.Effect, cache, sync, loopEndTime, fadeOut);
        }

        public bool TryPlayBackground(string audioName, bool cache = false, bool once = false, float delaySeconds = 0.0f, bool loop = false)
        {
            return this.TryPlayShared(audioName, AudioType.Background, cache, once, delaySeconds, loop);
        }

        public bool TryPlayVoice(string audioName, bool cache = false, bool once = false, float delaySeconds = 0.0f, bool loop = false)
        {
            return this.TryPlayShared(audioName, AudioType.Voice, cache, once, delaySeconds, loop);
        }


        /// <summary>
        /// Returns early when the background source is already playing a clip whose name equals
        /// audioName, so repeated calls with the same name keep the music running instead of
        /// restarting it. A name with no clip (looked up without caching) also leaves the current
        /// music untouched.
        /// </summary>
        public void BackgroundLoop(string audioName, float delaySeconds=0.0f)
        {
            AudioSource audioSource = this.GetSharedAudioSource(AudioType.Background);

            if (audioSource.isPlaying && audioSource.clip != null && audioSource.clip.name == audioName)
            {
                return;
            }

            AudioClip audioClip = this.audioClipProvider.GetAudioClip(audioName, false);
            if (audioClip == null)
            {
                return;
            }

            audioSource.clip = audioClip;
            audioSource.loop = true;

            if (Math.Abs(delaySeconds) < 0.00001f)
            {
                audioSource.Play();
            }
            else
            {
                audioSource.PlayDelayed(delaySeconds);
            }
        }

        public AudioClip GetAudioClip(string audioName, bool cache = true)
        {
            return this.audioClipProvider.GetAudioClip(audioName, cache);
        }

        /// <summary>
        /// Each value is a linear volume, clamped to 0..1 and converted to decibels before being
        /// written to the exposed mixer parameters.
        /// </summary>
        public void UpdateSoundSetting(float backgroundMusic, float soundEffect, float voice)
        {
            this.mainAudioMixer.SetFloat("VolumeBackground", LinearToDecibel(backgroundMusic));
            this.mainAudioMixer.SetFloat("VolumeEffect", LinearToDecibel(soundEffect));
            this.mainAudioMixer.SetFloat("VolumeVoice", LinearToDecibel(voice));
        }

        /// <summary>
        /// Any type other than the three handled leaves the mixer unchanged.
        /// </summary>
        public void UpdateSoundSetting(AudioType type, float soundEffect)
        {
            switch (type)
            {
                case AudioType.Background:
                    this.mainAudioMixer.SetFloat("VolumeBackground", LinearToDecibel(soundEffect));
                    break;

                case AudioType.Voice:
                    this.mainAudioMixer.SetFloat("VolumeVoice", LinearToDecibel(soundEffect));
                    break;

                case AudioType.Effect:
                    this.mainAudioMixer.SetFloat("VolumeEffect", LinearToDecibel(soundEffect));
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Example: 1 gives 0 dB, 0.5 gives about -6.02 dB and 0.1 gives -20 dB. Inputs below
        /// 0.0001, including 0 and negatives after clamping, return -80 dB, which avoids Log10(0).
        /// The formula also gives -80 at 0.0001, so there is no jump at the threshold.
        /// </summary>
        private static float LinearToDecibel(float linear)
        {
            linear = Mathf.Clamp01(linear);

            if (linear < 0.0001)
            {
                return -80.0f;
            }

            return 20.0f * Mathf.Log10(linear);
        }

        /// <summary>
        /// Ticks every registered instance once. Because of the snapshot, an instance created
        /// during this pass is first ticked on the next call.
        /// </summary>
        public void Update()
        {
            // Duplicate dictionary to avoid errors when removing during the foreach
            var list = new List<AudioInstance>();
            foreach (KeyValuePair<string, AudioInstance> pair in this.audioInstances)
            {
                list.Add(pair.Value);
            }

            for (int i = 0; i < list.Count; i++)
            {
                list[i].Update(-1.0f);
            }
        }

        /// <summary>
        /// Event name raised on the EventHub, with the AudioInstance as its payload.
        /// </summary>
        public const string EventNameOnAudioInstanceStateChanged = "AudioManager.AudioInstanceStateChanged";

        /// <summary>
        /// Keyed by instance name. CreateAudioInstance and CreateOrGetAudioInstance keep the names
        /// unique.
        /// </summary>
        private readonly Dictionary<string, AudioInstance> audioInstances = new Dictionary<string, AudioInstance>();

        /// <summary>
        /// The state argument is not forwarded; listeners receive only the instance.
        /// </summary>
        private void OnAudioInstanceStateChanged(AudioInstance ins, AudioInstanceState state)
        {
            EventHub.Instance.RaiseEvent(EventNameOnAudioInstanceStateChanged, ins);
        }

        /// <summary>
        /// Throws when the name is already taken. The new instance is announced once as Stopped
        /// right after it is registered.
        /// </summary>
        public AudioInstance CreateAudioInstance(string name)
        {
            if (this.audioInstances.ContainsKey(name))
            {
                throw new Exception(string.Format("AudioInstance '{0}' already exists", name));
            }

            var instance = new AudioInstance(this, name, OnAudioInstanceStateChanged);
            this.audioInstances.Add(name, instance);

            this.OnAudioInstanceStateChanged(instance, AudioInstanceState.Stopped);

            return instance;
        }

        /// <summary>
        /// Returns null when no instance has the name.
        /// </summary>
        public AudioInstance TryGetAudioInstance(string name)
        {
            this.audioInstances.TryGetValue(name, out AudioInstance instance);
            return instance;
        }

        /// <summary>
        /// Does not throw on an existing name. The Stopped event is raised only when a new instance
        /// is made.
        /// </summary>
        public AudioInstance CreateOrGetAudioInstance(string name)
        {
            this.audioInstances.TryGetValue(name, out AudioInstance instance);

            if (instance == null)
            {
                instance = new AudioInstance(this, name, OnAudioInstanceStateChanged);
                this.audioInstances.Add(name, instance);

                this.OnAudioInstanceStateChanged(instance, AudioInstanceState.Stopped);
            }

            return instance;
        }

        /// <summary>
        /// Only instances whose state is not Stopped are released; stopped ones stay registered.
        /// They are collected first because ReleaseAudioInstance removes from the dictionary, which
        /// would break the enumeration above.
        /// </summary>
        public void ReleaseAllAudioInstances()
        {
            var toremove = new List<AudioInstance>();

            foreach (KeyValuePair<string, AudioInstance> pair in this.audioInstances)
            {
                if (pair.Value.AudioInstanceState != AudioInstanceState.Stopped)
                {
                    toremove.Add(pair.Value);
                }
            }

            foreach (var instance in toremove)
            {
                this.ReleaseAudioInstance(instance.Name);
            }

            toremove.Clear();
        }

        /// <summary>
        /// Unknown names are ignored. The instance is removed from the dictionary before Stop is
        /// called, so TryGetAudioInstance no longer finds it while Stop runs.
        /// </summary>
        public void ReleaseAudioInstance(string name)
        {
            this.audioInstances.TryGetValue(name, out AudioInstance instance);

            if (instance == null)
            {
                return;
            }

            this.audioInstances.Remove(name);
            instance.Stop();
        }
    }
}
