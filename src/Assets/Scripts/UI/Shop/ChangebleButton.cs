/*
 * Shows a pressed or normal sprite on this GameObject's Image, depending on a boolean flag that
 * callers set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Shop
{
    public class ChangebleButton : MonoBehaviour
    {
        [SerializeField]
        private Sprite pressed;
        [SerializeField]
        private Sprite normal;

        private Image image;

        private bool isPressed;

        private void Awake()
        {
            // The Image is cached here, so IsPressed must not be set before Awake has run.
            image = GetComponent<Image>();
        }

        public bool IsPressed
        {
            get
            {
                return isPressed;
            }
            set
            {
                // Each assignment reapplies the sprite, even when the value is unchanged.
                isPressed = value;
                if (isPressed
                    )
                {
                    image.sprite = pressed;
                }
                else
                {
                    image.sprite = normal;
                }
            }
        }
    }
}
