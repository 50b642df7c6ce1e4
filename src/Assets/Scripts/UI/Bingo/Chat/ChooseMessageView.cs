/*
 * Acts as one button in the message picker. Init binds a message and a callback, and a click
 * passes that message back.
 */
using System;
using Assets.Scripts.Game.Bingo.Chat;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Bingo.Chat
{
    public class ChooseMessageView : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Text text;

        private Action<Message> Callback;
        private Message         message;

        private void Awake()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        public void Init(Message mess, Action<Message> callback)
        {
            message    = mess;
            Callback   = callback;
            text.text  = message.Text;
        }

        private void OnButtonClicked()
        {
            // A click before Init does nothing because the callback is still null.
            Callback?.Invoke(message);
        }
    }
}
