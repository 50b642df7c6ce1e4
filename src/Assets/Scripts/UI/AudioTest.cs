/*
 * Popup whose buttons start, stop, pause and resume one audio instance named "test" on the global
 * audio manager. Once an instance is held, it shows the instance's DumpString text every frame.
 */
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class AudioTest : BasePopup
    {
        public AudioClip AudioClip;
        public Text Text;
        private AudioInstance audioInstance;

        public void Update()
        {
            if (audioInstance != null)
                Text.text = audioInstance.DumpString();
        }
        
        public void StartAudio()
        {
            // Each button fetches the instance again by name instead of relying on the field.
            // Stop, Pause and Resume therefore act even if StartAudio was never pressed, and they
            // also set the field that Update reads.
            audioInstance = LSingleton<AudioGlobalManager>.Instance.Audio.CreateOrGetAudioInstance("test");
            audioInstance.Play(AudioClip, TalreBex.AssetsManagment.AudioType.Background, 10f, false, 60, 1, null);
        }
        
        public void StopAudio()
        {
            audioInstance = LSingleton<AudioGlobalManager>.Instance.Audio.CreateOrGetAudioInstance("test");
            audioInstance.Stop();
        }
        
        public void PauseAudio()
        {
            audioInstance = LSingleton<AudioGlobalManager>.Instance.Audio.CreateOrGetAudioInstance("test");
            audioInstance.Pause();
        }
        
        public void ResumeAudio()
        {
            audioInstance = LSingleton<AudioGlobalManager>.Instance.Audio.CreateOrGetAudioInstance("test");
            audioInstance.Resume();
        }
    }
}
