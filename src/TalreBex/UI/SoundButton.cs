/*
 * Plays the configured clip through the global audio manager whenever the sibling Button is
 * clicked. Start removes any other SoundButton on the same object so that one click gives one
 * sound, then subscribes. OnDestroy unsubscribes.
 */
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

namespace TalreBex.UI
{
    [RequireComponent(typeof(Button))]
    public class SoundButton : MonoBehaviour
    {
        Button button;

        public AudioClip AudioClip;

        [UsedImplicitly]
        void Start()
        {
            button = GetComponent<Button>();
            var soundButtons = GetComponents<SoundButton>();
            for (var i = 0; i < soundButtons.Length; i++)
            {
                if (soundButtons[i] != this)
                {
                    // Copies removed here are destroyed before their own Start runs, so their
                    // button stays null and their OnDestroy returns early.
                    DestroyImmediate(soundButtons[i]);
                }
            }

            button.onClick.AddListener(OnClick);
        }

        [UsedImplicitly]
        void OnDestroy()
        {
            if (button == null || button.onClick == null) return;
            button.onClick.RemoveListener(OnClick);
        }

        void OnClick()
        {
            // A null clip keeps the button silent while it stays subscribed.
            if (AudioClip != null)
            {
                LSingleton<AudioGlobalManager>.Instance.Audio.PlayEffect(AudioClip, true, 0f, false);
            }
        }
    }
}
