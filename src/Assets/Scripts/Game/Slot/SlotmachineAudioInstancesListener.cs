/*
 * Keeps slot background music in step with other slot sounds. On every audio-instance state
 * change, and on each reel state change once an AudioManager has been seen, it inspects the
 * announcement, spin, win and go-again instances. From these it sets the background instance's
 * volume and pauses or resumes it.
 */
using JetBrains.Annotations;
using TalreBex.AssetsManagment;
using TalreBex.Event;
using TalreBex.Helpers;
using Slotmachine.UI;
using UnityEngine;

namespace Assets.Scripts.Game.Slot
{
    public class SlotmachineAudioInstancesListener : MonoBehaviour
    {
        [SerializeField]
        private SlotUIManager slotUIManager;
        private AudioManager audioManager;
        /// <summary>
        /// Awake initializes this with the component and OnDestroy tears it down; it delivers the
        /// events named in the EventListener attributes below.
        /// </summary>
        private EventDrivenComponent eventDrivenComponent = new EventDrivenComponent();
    
        [UsedImplicitly]
        private void Awake()
        {
            eventDrivenComponent.Initialize(this);
        }
    
        [UsedImplicitly]
        private void OnDestroy()
        {
            if (eventDrivenComponent != null)
            {
                eventDrivenComponent.Destroy();
                eventDrivenComponent = null;
            }
        }

        [UsedImplicitly]
        [EventListener("AudioManager.AudioInstanceStateChanged")]
        private void OnAudioInstanceStateChanged(AudioInstance ins)
        {
            // The manager is cached from the first instance event; reel state changes are ignored
            // until one has arrived.
            audioManager = ins.AudioManager;
            OnChanged(audioManager);
        }
        
        [UsedImplicitly]
        [EventListener("ReelsWidget.StateChanged")]
        private void OnReelsWidgetStateChanged()
        {
            if (audioManager != null)
            {
                OnChanged(audioManager);
            }
        }

        private void OnChanged(AudioManager audioManager)
        {
            // v is the background volume and p whether to pause it; with nothing special playing,
            // music runs at full volume.
            float v = 1;
            bool p = false;
        
            AudioInstance ss = audioManager.CreateOrGetAudioInstance("slotmachine.special_feature_announcement");
            AudioInstance s = audioManager.CreateOrGetAudioInstance("slotmachine.spin");
            AudioInstance w1 = audioManager.CreateOrGetAudioInstance("slotmachine.small_win");
            AudioInstance w2 = audioManager.CreateOrGetAudioInstance("slotmachine.big_win");
            AudioInstance w3 = audioManager.CreateOrGetAudioInstance("slotmachine.mega_win");
            AudioInstance goagain = audioManager.CreateOrGetAudioInstance("slotmachine.goagain");

            // An announcement, small win or big win ducks the music to 0.2. A special-feature
            // spin, reels asking to stop background music, a mega win or go-again pause it.
            // Example: a big win playing alone gives volume 0.2 with no pause.
            if (ss.AudioInstanceState == AudioInstanceState.Playing)
            {
                v = 0.2f;
            }
        
            // The spin instance can carry different clips; only the "special_feature_spin" key
            // pauses the music.
            if (s.Key == "special_feature_spin" && s.AudioInstanceState == AudioInstanceState.Playing)
            {
                p = true;
            }
            if (slotUIManager.ReelsWidget.IsStopBackgroundMusic)
            {
                p = true;
            }
        
            if (w1.AudioInstanceState == AudioInstanceState.Playing)
            {
                v = 0.2f;
            }
            if (w2.AudioInstanceState == AudioInstanceState.Playing)
            {
                v = 0.2f;
            }
            if (w3.AudioInstanceState == AudioInstanceState.Playing)
            {
                p = true;
            }
        
            if (goagain.AudioInstanceState == AudioInstanceState.Playing)
            {
                p = true;
            }
        
            AudioInstance ai = audioManager.CreateOrGetAudioInstance("slotmachine.background");
            ai.Volume = v;
            // Only a paused instance is resumed, so this does not start music that was stopped or
            // never played.
            if (p)
            {
                ai.Pause();
            }
            else if (ai.AudioInstanceState == AudioInstanceState.Paused)
            {
                ai.Resume();
            }
        }
    }
}
