// Stand-in for UnityEngine's AudioClip and AudioSource (the engine is not here): clips are
// placeholders with a length and no samples; a source keeps its settings and "plays" silently on
// the frame loop's clock, so isPlaying ends when a non-looping clip's length has passed.
namespace UnityEngine
{
    /// <summary>Sound data: here only a name and a length.</summary>
    public sealed class AudioClip : Object
    {
        private int samples;
        private int frequency;

        /// <summary>Seconds.</summary>
        public float length
        {
            get { return frequency == 0 ? 0f : (float)samples / frequency; }
        }

        /// <summary>There is no data to wait for.</summary>
        public AudioDataLoadState loadState
        {
            get { return AudioDataLoadState.Loaded; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }

        /// <summary>The samples are not kept: nothing plays them.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            return true;
        }
    }

    /// <summary>Where a clip's data stands.</summary>
    public enum AudioDataLoadState
    {
        Loaded,
        Failed
    }

    /// <summary>Unity's audio file types.</summary>
    public enum AudioType
    {
        UNKNOWN
    }

    /// <summary>Plays a clip; here silently, keeping time on the frame loop's clock.</summary>
    public class AudioSource : Behaviour
    {
        private bool playing;
        private float endTime;
        private float pausedLeft = -1f;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        /// <summary>Where playback starts, in seconds into the clip.</summary>
        public float time { get; set; }

        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>True from Play until Stop or, unless looping, until the clip's length has passed.</summary>
        public bool isPlaying
        {
            get { return playing && (loop || Time.time < endTime); }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            playing = clip != null;
            pausedLeft = -1f;
            endTime = Time.time + delay + (clip != null ? clip.length - time : 0f);
        }

        public void Stop()
        {
            playing = false;
            pausedLeft = -1f;
        }

        /// <summary>Keeps the time left, for UnPause.</summary>
        public void Pause()
        {
            if (playing)
            {
                pausedLeft = System.Math.Max(0f, endTime - Time.time);
                playing = false;
            }
        }

        public void UnPause()
        {
            if (pausedLeft >= 0f)
            {
                endTime = Time.time + pausedLeft;
                pausedLeft = -1f;
                playing = true;
            }
        }

        /// <summary>Layers a clip over the current one; leaves clip, loop and isPlaying as they are.</summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
