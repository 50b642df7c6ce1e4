// Stand-in for UnityEngine.UI's Selectable and its controls (the engine is not here): Button,
// Toggle, Slider, Scrollbar, InputField and Dropdown hold their values, and their events are
// real UnityEvents; setting Toggle.isOn raises onValueChanged as Unity does. No input reaches them.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>Base of the controls a user can press.</summary>
    public class Selectable : MonoBehaviour
    {
        /// <summary>How the control shows its state.</summary>
        public enum Transition
        {
            ColorTint,
            SpriteSwap
        }

        private Image targetImage;

        public bool interactable { get; set; } = true;

        public Transition transition { get; set; }

        public SpriteState spriteState { get; set; }

        /// <summary>The Image on the same object unless one was assigned (Unity takes it in Awake).</summary>
        public Image image
        {
            get { return targetImage != null ? targetImage : targetImage = GetComponent<Image>(); }
            set { targetImage = value; }
        }
    }

    /// <summary>The sprites a control swaps to.</summary>
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }

        public Sprite pressedSprite { get; set; }

        public Sprite disabledSprite { get; set; }
    }

    /// <summary>A button.</summary>
    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    /// <summary>An on/off switch.</summary>
    public class Toggle : Selectable
    {
        private bool on;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        /// <summary>Setting a new value raises onValueChanged.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                onValueChanged.Invoke(on);
            }
        }
    }

    /// <summary>A value between minValue and maxValue.</summary>
    public class Slider : Selectable
    {
        private float current;

        public float minValue { get; set; }

        public float maxValue { get; set; } = 1f;

        /// <summary>Clamped to minValue..maxValue when set.</summary>
        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    /// <summary>A scroll bar.</summary>
    public class Scrollbar : Selectable
    {
    }

    /// <summary>An editable text field.</summary>
    public class InputField : Selectable
    {
        /// <summary>Which characters may be typed.</summary>
        public enum CharacterValidation
        {
            Integer,
            Decimal
        }

        /// <summary>What kind of text is typed.</summary>
        public enum ContentType
        {
            Standard,
            EmailAddress
        }

        public string text { get; set; } = "";

        public Text textComponent { get; set; }

        public CharacterValidation characterValidation { get; set; }

        public ContentType contentType { get; set; }

        /// <summary>Nothing gives focus here.</summary>
        public bool isFocused { get; }

        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
    }

    /// <summary>A drop-down list of options.</summary>
    public class Dropdown : Selectable
    {
        private List<string> options = new List<string>();

        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        public void ClearOptions()
        {
            options.Clear();
        }

        public void AddOptions(List<string> options)
        {
            this.options.AddRange(options);
        }
    }
}
