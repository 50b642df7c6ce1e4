using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;

namespace TalreBex.AssetsManagment
{
    /// <summary>
    /// The scene's sound host: owns the AudioManager, built on the AudioMixer set in the scene
    /// with clips from Resources, and updates it every frame. The channel volumes heard are the
    /// player's levels times the local factors the game sets for a while (for example 0 under an
    /// ad, 0.5 under a popup).
    /// </summary>
    public class AudioGlobalManager : LSingleton<AudioGlobalManager>
    {
        /// <summary>
        /// Set in the scene; it needs the groups "Background", "Voice" and "Effect".
        /// </summary>
        public AudioMixer AudioMixer;

        private readonly Dictionary<AudioType, float> localVolumes = new Dictionary<AudioType, float>
        {
            { AudioType.Background, 1 },
            { AudioType.Voice, 1 },
            { AudioType.Effect, 1 }
        };

        private float levelBackgroundMusic = 1;
        private float levelSoundEffect = 1;
        private float levelVoice = 1;

        public AudioManager Audio { get; private set; }

        public float LevelBackgroundMusic
        {
            get { return levelBackgroundMusic; }
            set
            {
                levelBackgroundMusic = value;
                UpdateSoundSetting();
            }
        }

        public float LevelSoundEffect
        {
            get { return levelSoundEffect; }
            set
            {
                levelSoundEffect = value;
                UpdateSoundSetting();
            }
        }

        public float LevelVoice
        {
            get { return levelVoice; }
            set
            {
                levelVoice = value;
                UpdateSoundSetting();
            }
        }

        /// <summary>
        /// The named channel, created on first use.
        /// </summary>
        public static AudioInstance GetAudioInstance(string name)
        {
            return Instance.Audio.CreateOrGetAudioInstance(name);
        }

        /// <summary>
        /// Sets the factor for one channel; 1 gives the player's level back.
        /// </summary>
        public void SetLocalVolumeValue(AudioType audioType, float value)
        {
            localVolumes[audioType] = value;
            UpdateSoundSetting();
        }

        protected override Task AfterAwakeInitialization()
        {
            Audio = new AudioManager(AudioMixer, new ResourceAudioClipProvider(), 10, transform);
            return Task.FromResult<object>(null);
        }

        private void UpdateSoundSetting()
        {
            Audio.UpdateSoundSetting(
                levelBackgroundMusic * localVolumes[AudioType.Background],
                levelSoundEffect * localVolumes[AudioType.Effect],
                levelVoice * localVolumes[AudioType.Voice]);
        }

        private void Update()
        {
            Audio.Update();
        }
    }
}
