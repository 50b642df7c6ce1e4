/*
 * Plays the configured clip through the global audio manager on every Toggle value change, whether
 * the toggle turned on or off. Start removes any other SoundToggle on the same object and
 * subscribes. OnDestroy unsubscribes.
 */
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

namespace TalreBex.UI
{
    [RequireComponent(typeof(Toggle))]
    public class SoundToggle : MonoBehaviour
    {
        Toggle button;

        public AudioClip AudioClip;

        [UsedImplicitly]
        void Start()
        {
            button = GetComponent<Toggle>();
            var soundButtons = GetComponents<SoundToggle>();
            for (var i = 0; i < soundButtons.Length; i++)
            {
                if (soundButtons[i] != this)
                {
                    // Copies removed here never reach Start, so their button field stays null and
                    // the guard in OnDestroy skips them.
                    DestroyImmediate(soundButtons[i]);
                }
            }

            button.onValueChanged.AddListener(OnClick);
        }

        [UsedImplicitly]
        void OnDestroy()
        {
            if (button == null || button.onValueChanged == null) return;
            button.onValueChanged.RemoveListener(OnClick);
        }

        void OnClick(bool value)
        {
            // The new value is ignored, so both directions play the same clip.
            if (AudioClip != null)
            {
                LSingleton<AudioGlobalManager>.Instance.Audio.PlayEffect(AudioClip, true, 0f, false);
            }
        }
    }
}
