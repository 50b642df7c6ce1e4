/*
 * Holds serializable per-bot chat view settings, a text color, a border color and a sprite, so
 * Unity can store them as a field value.
 */
using System;

namespace Assets.Scripts.UI.Bingo.Chat
{
    [Serializable]
    public struct BotViewData
    {
        public UnityEngine.Color textColor;
        public UnityEngine.Color borderColor;
        public UnityEngine.Sprite sprite;
    }
}
