/*
 * Acts as a chat bubble whose text and bot style can be set. It exposes the timing values ChatView
 * uses to animate it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Bingo.Chat
{
    public class MessageView : MonoBehaviour
    {
        [SerializeField] private Text  messageText;
        [SerializeField] private float animationTime;
        [SerializeField] private float freezeTime;
        [SerializeField] private float delayBetweenMessagesTime;
        [SerializeField] private Image img;
        [SerializeField] private Outline border;
        
        private RectTransform cachedRectTransform;

        /// <summary>
        /// An empty default handler lets the event be raised with no subscribers without throwing.
        /// </summary>
        public event Action<string> MessageToQueue = message => { };

        /// <summary>
        /// Hides Component.transform with the RectTransform, looked up once and cached, so callers
        /// get the rect type.
        /// </summary>
        public new RectTransform transform => cachedRectTransform ?? (cachedRectTransform = GetComponent<RectTransform>());

        public float GetAnimationTime()
        {
            return animationTime;
        }

        public float GetDelayBetweenMessagesTime()
        {
            return delayBetweenMessagesTime;
        }

        public float GetFreezeTime()
        {
            return freezeTime;
        }
        
        public void SetText(string message)
        {
            messageText.text = message;
        }

        public void SetViewData(BotViewData viewData)
        {
            messageText.color = viewData.textColor;
            img.sprite = viewData.sprite;
            border.effectColor = viewData.borderColor;
        }

    }
}
