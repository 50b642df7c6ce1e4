using System;
using UnityEngine;

namespace TalreBex.AssetsManagment
{
    /// <summary>
    /// A named channel that plays one clip at a time on a source borrowed from its AudioManager:
    /// Play schedules the clip (Scheduled until its delay has passed, then Playing), Pause and
    /// Resume hold and continue it, delay included, and Stop, or the end of a clip that does not
    /// loop, gives the source back (Stopped). Every change of state is reported to the manager.
    /// Times are in seconds of Time.time; a time argument below 0 means now.
    /// </summary>
    public class AudioInstance
    {
        private readonly Action<AudioInstance, AudioInstanceState> onStateChanged;

        private AudioSource audioSource;
        private AudioClip clip;
        private bool loop;
        private float delay;
        private float startTime;
        private float clipVolume = 1;
        private float volumeFactor = 1;
        private float playTime;
        private float pausedDuration;
        private float pauseStartTime;

        public AudioInstance(AudioManager audioManager, string name, Action<AudioInstance, AudioInstanceState> onStateChanged)
        {
            AudioManager = audioManager;
            Name = name;
            this.onStateChanged = onStateChanged;
            AudioInstanceState = AudioInstanceState.Stopped;
        }

        public AudioManager AudioManager { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The key given to the last Play, telling which sound the channel plays.
        /// </summary>
        public string Key { get; private set; }

        public AudioInstanceState AudioInstanceState { get; private set; }

        /// <summary>
        /// A factor on the volume given to Play, e.g. 0.2 to duck the channel under other sounds.
        /// </summary>
        public float Volume
        {
            set
            {
                volumeFactor = value;
                if (audioSource != null)
                {
                    audioSource.volume = clipVolume * volumeFactor;
                }
            }
        }

        /// <summary>
        /// Replaces whatever the channel played. startTime is where in the clip to begin.
        /// </summary>
        public void Play(AudioClip audioClip, AudioType audioType = AudioType.Effect, float delay = 0, bool loop = false, float startTime = 0, float volume = 1, string key = null)
        {
            ReleaseSource();
            clip = audioClip;
            this.loop = loop;
            this.delay = delay;
            this.startTime = startTime;
            clipVolume = volume;
            Key = key;
            playTime = Time.time;
            pausedDuration = 0;
            audioSource = AudioManager.TryGetAudioSource(audioClip, audioType);
            audioSource.loop = loop;
            audioSource.volume = clipVolume * volumeFactor;
            SetState(AudioInstanceState.Scheduled);
            Update(-1);
        }

        public void Stop()
        {
            ReleaseSource();
            SetState(AudioInstanceState.Stopped);
        }

        public void Pause()
        {
            if (AudioInstanceState == AudioInstanceState.Scheduled)
            {
                pauseStartTime = Time.time;
                SetState(AudioInstanceState.ScheduledPaused);
            }
            else if (AudioInstanceState == AudioInstanceState.Playing)
            {
                pauseStartTime = Time.time;
                audioSource.Pause();
                SetState(AudioInstanceState.Paused);
            }
        }

        public void Resume()
        {
            if (AudioInstanceState == AudioInstanceState.ScheduledPaused)
            {
                pausedDuration += Time.time - pauseStartTime;
                SetState(AudioInstanceState.Scheduled);
                Update(-1);
            }
            else if (AudioInstanceState == AudioInstanceState.Paused)
            {
                pausedDuration += Time.time - pauseStartTime;
                audioSource.UnPause();
                SetState(AudioInstanceState.Playing);
            }
        }

        /// <summary>
        /// Starts the clip once its delay has passed and stops the channel once a clip that does
        /// not loop has played to its end.
        /// </summary>
        public void Update(float time)
        {
            if (AudioInstanceState == AudioInstanceState.Scheduled && TimeToStartPlaying(time) <= 0)
            {
                audioSource.time = startTime;
                audioSource.Play();
                SetState(AudioInstanceState.Playing);
            }
            if (AudioInstanceState == AudioInstanceState.Playing && !loop && GetLocalTime(time) >= (clip != null ? clip.length : 0))
            {
                Stop();
            }
        }

        /// <summary>
        /// The time spent paused since Play, a pause still running included.
        /// </summary>
        public float GetPausedDuration(float time)
        {
            time = time < 0 ? Time.time : time;
            if (AudioInstanceState == AudioInstanceState.Paused || AudioInstanceState == AudioInstanceState.ScheduledPaused)
            {
                return pausedDuration + time - pauseStartTime;
            }
            return pausedDuration;
        }

        /// <summary>
        /// The position in the clip: startTime until the clip starts, then startTime plus the time
        /// it has played (wrapped around the clip's length when it loops).
        /// </summary>
        public float GetLocalTime(float time)
        {
            var played = PlayedTime(time) - delay;
            if (played <= 0)
            {
                return startTime;
            }
            var local = startTime + played;
            if (loop && clip != null && clip.length > 0)
            {
                local %= clip.length;
            }
            return local;
        }

        /// <summary>
        /// The time left before the clip starts, 0 once it has.
        /// </summary>
        public float TimeToStartPlaying(float time)
        {
            return Math.Max(0, delay - PlayedTime(time));
        }

        public string DumpString()
        {
            return string.Format("{0} {1} key={2} clip={3} local={4:0.00} toStart={5:0.00} paused={6:0.00}",
                Name, AudioInstanceState, Key, clip != null ? clip.name : null,
                GetLocalTime(-1), TimeToStartPlaying(-1), GetPausedDuration(-1));
        }

        /// <summary>
        /// The time since Play, less the time paused.
        /// </summary>
        private float PlayedTime(float time)
        {
            time = time < 0 ? Time.time : time;
            if (AudioInstanceState == AudioInstanceState.Stopped)
            {
                return 0;
            }
            return time - playTime - GetPausedDuration(time);
        }

        private void ReleaseSource()
        {
            if (audioSource != null)
            {
                audioSource.Stop();
                AudioManager.ReleaseAudioSource(audioSource);
                audioSource = null;
            }
        }

        private void SetState(AudioInstanceState state)
        {
            if (AudioInstanceState == state)
            {
                return;
            }
            AudioInstanceState = state;
            onStateChanged(this, state);
        }
    }
}
