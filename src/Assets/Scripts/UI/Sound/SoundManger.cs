/*
 * Plays and stops the game's looping background tracks, a pawn shop ambience loop, a wheel spin
 * loop and slot effect sounds, taking audio sources from AudioGlobalManager and handing them back
 * when stopped. Lobby music is found through the SoundSettings key table; the other sounds are
 * looked up in bucket storage by key and folder, and their clips are loaded asynchronously. All
 * background tracks share one audio source and currentBackgroundAudioPath, so starting one stops
 * the previous, and each Stop method acts only if its own path is the current one.
 */
using TalreBex;
using System.Threading.Tasks;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.Helpers;
using UnityEngine;
using AudioType = TalreBex.AssetsManagment.AudioType;

namespace Assets.Scripts.UI.Sound
{
    public class SoundManger : LSingleton<SoundManger>
    {
        /// <summary>
        /// Must be assigned for GetPath to work; while it is null, lobby music is skipped with an
        /// error logged.
        /// </summary>
        public SoundSettings SoundSettings;

        /// <summary>
        /// The one source shared by all background tracks; null when none is playing.
        /// </summary>
        private AudioSource backgroundAudioSource;
        /// <summary>
        /// Path of the track on backgroundAudioSource, used to skip restarting the same track and
        /// to let each Stop method leave other tracks alone.
        /// </summary>
        private string currentBackgroundAudioPath;

        private AudioSource ambienceAudioSource;

        private AudioSource wheelSpinAudioSource;

        /// <summary>
        /// No extra setup; returns an already completed task.
        /// </summary>
        protected override Task AfterAwakeInitialization()
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Returns the resource path bound to a SoundSettings key, or null with an error logged
        /// when the settings, the binding or its ResourcePath is missing.
        /// </summary>
        public string GetPath(string key)
        {
            if (SoundSettings == null)
            {
                TeldaRen.LLogger.Current.Error("soundSettings is null");
                return null;
            }

            SoundBinding binding = SoundSettings.Get(key);
            if (binding == null || binding.ResourcePath == null)
            {
                TeldaRen.LLogger.Current.Error("soundSettings is not valid");
                return null;
            }

            return binding.ResourcePath;
        }


        /// <summary>
        /// Stops the shared background source, returns it to the audio manager and clears the
        /// current path, so the next Play call is not skipped as a repeat. Does nothing when no
        /// background is playing.
        /// </summary>
        public void StopSoundBackgroundMusic()
        {
            if (backgroundAudioSource != null)
            {
                backgroundAudioSource.Stop();
                AudioGlobalManager.Instance.Audio.ReleaseAudioSource(backgroundAudioSource);
                backgroundAudioSource = null;
                currentBackgroundAudioPath = null;
            }
        }

        public void PlayLobbyBackgroundMusic()
        {
            string tag = "Lobby.LobbyBackground";
            string path = GetPath(tag);
            if (path == null)
            {
                TeldaRen.LLogger.Current.Error("path is null");
                return;
            }

            // Calling again while lobby music already plays keeps it running instead of restarting
            // it.
            if (currentBackgroundAudioPath == path)
            {
                return;
            }

            StopSoundBackgroundMusic();
            currentBackgroundAudioPath = path;
            // Lobby music is fetched by path and started at once, while the other tracks wait for
            // a clip load.
            backgroundAudioSource = AudioGlobalManager.Instance.Audio.TryGetAudioSource(path, AudioType.Background, false);
            backgroundAudioSource.Play();
            backgroundAudioSource.loop = true;
        }

        /// <summary>
        /// Stops only if lobby music is the current background; another track, such as the pawn
        /// shop music, keeps playing.
        /// </summary>
        public void StopLobbyBackgroundMusic()
        {
            string tag = "Lobby.LobbyBackground";
            string path = GetPath(tag);
            if (path == null)
            {
                return;
            }

            if (currentBackgroundAudioPath == path)
            {
                StopSoundBackgroundMusic();
            }
        }
        
        public void PlaySoundBackgroundIslandMusic()
        {
            string resourcePath = BucketStorageManager.Instance.GetPath("test", "bingo_{{currentBingo}}", true);
            
            if (resourcePath == null)
            {
                TeldaRen.LLogger.Current.Error("path is null");
                return;
            }

            if (currentBackgroundAudioPath == resourcePath)
            {
                return;
            }

            // The current track keeps playing until the clip arrives; the stop, the path update
            // and the new source all happen in the load callback, and a null clip leaves the old
            // track playing.
            LocalResources.LoadAudioClip(resourcePath).OkVoid((audioClip) =>
            {
                if (audioClip == null)
                {
                    TeldaRen.LLogger.Current.Error("audioClip is null");
                    return;
                }
                
                StopSoundBackgroundMusic();
                currentBackgroundAudioPath = resourcePath;
                backgroundAudioSource =
                    AudioGlobalManager.Instance.Audio.TryGetAudioSource(audioClip, AudioType.Background);
                backgroundAudioSource.Play();
                backgroundAudioSource.loop = true;
            });
        }
        
        public void StopBackgroundIslandMusic()
        {
            string resourcePath = BucketStorageManager.Instance.GetPath("test", "bingo_{{currentBingo}}", true);
            if (resourcePath == null)
            {
                return;
            }

            if (currentBackgroundAudioPath == resourcePath)
            {
                StopSoundBackgroundMusic();
            }
        }

        public void PlaySoundPawnShopBG()
        {
            string resourcePath = BucketStorageManager.Instance.GetPath("pawnShopBGsound", "popups", true);
            
            if (resourcePath == null)
            {
                TeldaRen.LLogger.Current.Error("path is null");
                return;
            }

            if (currentBackgroundAudioPath == resourcePath)
            {
                return;
            }

            LocalResources.LoadAudioClip(resourcePath).OkVoid((audioClip) =>
            {
                if (audioClip == null)
                {
                    TeldaRen.LLogger.Current.Error("audioClip is null");
                    return;
                }
                
                StopSoundBackgroundMusic();
                currentBackgroundAudioPath = resourcePath;
                backgroundAudioSource =
                    AudioGlobalManager.Instance.Audio.TryGetAudioSource(audioClip, AudioType.Background);
                backgroundAudioSource.Play();
                backgroundAudioSource.loop = true;
            });
        }
        
        public void StopSoundPawnShopBG()
        {
            string resourcePath = BucketStorageManager.Instance.GetPath("pawnShopBGsound", "popups", true);
            if (resourcePath == null)
            {
                return;
            }

            if (currentBackgroundAudioPath == resourcePath)
            {
                StopSoundBackgroundMusic();
            }
        }
        
         /// <summary>
         /// Uses its own source, so the background track keeps playing alongside it; an earlier
         /// ambience source is stopped and released before the new one starts.
         /// </summary>
         public void PlayAmbiencePawnShop()
        {
            string resourcePath = BucketStorageManager.Instance.GetPath("pawnShopAmbience", "popups", true);
            
            if (resourcePath == null)
            {
                TeldaRen.LLogger.Current.Error("path is null");
                return;
            }

            if (currentBackgroundAudioPath == resourcePath)
            {
                return;
            }

            LocalResources.LoadAudioClip(resourcePath).OkVoid((audioClip) =>
            {
                if (audioClip == null)
                {
                    TeldaRen.LLogger.Current.Error("audioClip is null");
                    return;
                }
                
                StopAmbiencePawnShop();
                ambienceAudioSource = AudioGlobalManager.Instance.Audio.TryGetAudioSource(audioClip, AudioType.Background);
                ambienceAudioSource.Play();
                ambienceAudioSource.loop = true;
            });
        }
         
         /// <summary>
         /// Does nothing when no ambience is playing.
         /// </summary>
         public void StopAmbiencePawnShop()
        {
            if (ambienceAudioSource != null)
            {
                ambienceAudioSource.Stop();
                AudioGlobalManager.Instance.Audio.ReleaseAudioSource(ambienceAudioSource);
                ambienceAudioSource = null;
            }
        }

        /// <summary>
        /// The feature track replaces both this manager's background and the slot machine's own
        /// background instance, which is stopped in the load callback.
        /// </summary>
        public void PlaySlotFeatureBgSound(string soundAlias)
        {
            string resourcePath = BucketStorageManager.Instance.GetPath(soundAlias, "slotmachine_{{activeSlotmachineAlias}}", true);
            
            if (resourcePath == null)
            {
                TeldaRen.LLogger.Current.Error("path is null");
                return;
            }

            if (currentBackgroundAudioPath == resourcePath)
            {
                return;
            }

            LocalResources.LoadAudioClip(resourcePath).OkVoid((audioClip) =>
            {
                if (audioClip == null)
                {
                    TeldaRen.LLogger.Current.Error("audioClip is null");
                    return;
                }
                StopSoundBackgroundMusic();
                AudioGlobalManager.GetAudioInstance("slotmachine.background").Stop(); // background of slot machine
                currentBackgroundAudioPath = resourcePath;
                backgroundAudioSource =
                    AudioGlobalManager.Instance.Audio.TryGetAudioSource(audioClip, AudioType.Background);
                backgroundAudioSource.Play();
                backgroundAudioSource.loop = true;
            });
        }

        /// <summary>
        /// When the feature track for this alias is current, stopping it also restarts the slot
        /// machine background instance with the in_game_ambience clip from AudioManagerSimple.
        /// </summary>
        public void StopSlotFeatureBgSound(string soundAlias)
        {
            string resourcePath = BucketStorageManager.Instance.GetPath(soundAlias, "slotmachine_{{activeSlotmachineAlias}}", true);
            if (resourcePath == null)
            {
                return;
            }

            if (currentBackgroundAudioPath == resourcePath)
            {
                StopSoundBackgroundMusic();

                AudioClip slotAmbience = AudioManagerSimple.Instance.GetCMSClip(
                        "in_game_ambience");

                AudioGlobalManager.GetAudioInstance(
                        "slotmachine.background")
                    .Play(slotAmbience, AudioType.Background, 0f, true);  // background of slot machine
            }
        }

        /// <summary>
        /// The loop runs until StopWheelSpinSound, which uses the source kept in
        /// wheelSpinAudioSource to stop and release it.
        /// </summary>
        public void PlayWheelSpinSound()
        {
            string resourcePath = BucketStorageManager.Instance.GetPath("megaBonusWheelSpinSnd", "slotmachine_{{activeSlotmachineAlias}}", true);
            
            if (resourcePath == null)
            {
                TeldaRen.LLogger.Current.Error("path is null");
                return;
            }

            LocalResources.LoadAudioClip(resourcePath).OkVoid((audioClip) =>
            {
                if (audioClip == null)
                {
                    TeldaRen.LLogger.Current.Error("audioClip is null");
                    return;
                }
                
                wheelSpinAudioSource =
                    AudioGlobalManager.Instance.Audio.TryGetAudioSource(audioClip, AudioType.Effect);
                wheelSpinAudioSource.loop = true;
                wheelSpinAudioSource.Play();
            });
        }

        public void StopWheelSpinSound()
        {
            if (wheelSpinAudioSource != null)
            {
                wheelSpinAudioSource.Stop();
                AudioGlobalManager.Instance.Audio.ReleaseAudioSource(wheelSpinAudioSource);
                wheelSpinAudioSource = null;
            }
        }

        /// <summary>
        /// Hands the clip to PlayEffect; no source is kept, so nothing in this class can stop it.
        /// </summary>
        public void PlaySlotFeatureEffectSound(string soundAlias)
        {
            string resourcePath = BucketStorageManager.Instance.GetPath(soundAlias, "slotmachine_{{activeSlotmachineAlias}}", true);
            
            if (resourcePath == null)
            {
                TeldaRen.LLogger.Current.Error("path is null");
                return;
            }

            LocalResources.LoadAudioClip(resourcePath).OkVoid((audioClip) =>
            {
                if (audioClip == null)
                {
                    TeldaRen.LLogger.Current.Error("audioClip is null");
                    return;
                }
                AudioGlobalManager.Instance.Audio.PlayEffect(audioClip);
            });
        }
    }
}
