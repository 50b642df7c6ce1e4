/*
 * A contact form that checks the email field, sends the email and message through the app fetcher,
 * and closes only when the send succeeds. An invalid email is replaced in the field by a warning
 * text in a second colour, and the typed value is kept in tempEmail. Update puts that value back
 * once the field is focused again. Hiding the popup clears both fields.
 */
using System;
using System.Text.RegularExpressions;
using DG.Tweening;
using TalreBex;
using TalreBex.Event;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    public class ContactUsPopup : BasePopup
    {
        /// <summary>
        /// Local part: either dot-separated runs without brackets, commas, semicolons, colons,
        /// whitespace, @ or quotes, or a quoted string. Then comes @, followed by one or more
        /// labels that each end in a dot, and a last label of at least two characters.
        /// </summary>
        public const string MatchEmailPattern =
            @"^(([^<>()\[\]\.,;:\s@\""]+(\.[^<>()\[\]\.,;:\s@\""]+)*)|(\"".+\""))@(([^<>()[\]\.,;:\s@\""]+\.)+[^<>()[\]\.,;:\s@\""]{2,})$";

        public static bool IsEmail(string email) => email != null && Regex.IsMatch(email, MatchEmailPattern);

        [SerializeField] private InputField emailInputField;
        [SerializeField] private InputField messageInputField;
        private readonly Color textColor = new Color(0.2509804f, 0.101960786f, 0.039215688f, 1f);
        private readonly Color invalidTextColor = new Color(0.9647059f, 0.02745098f, 0.003921569f, 1f);
        private string tempEmail;

        public void OnEmailValueChanged()
        {
            // Typing switches back to the email content type and the normal colour, which undoes
            // the warning state set in OnEmailEndEdit.
            emailInputField.contentType = InputField.ContentType.EmailAddress;
            emailInputField.textComponent.color = this.textColor;
        }

        public void OnEmailEndEdit()
        {

            if (!IsEmail(emailInputField.text))
            {
                emailInputField.contentType = InputField.ContentType.Standard;
                tempEmail = emailInputField.text;
                emailInputField.text = $"Invalid E-mail!";
                emailInputField.textComponent.color = this.invalidTextColor;
            }

        }

        public override void OnOkButtonPress()
        {
            // Empty fields or an invalid address leave the popup open with nothing sent. The
            // warning text itself fails IsEmail, so it can never be sent.
            if (string.IsNullOrEmpty(emailInputField.text) || string.IsNullOrEmpty(messageInputField.text) || !IsEmail(emailInputField.text))
            {
                return;
            }
            EventHub.Instance.RaiseEvent("2004");

            // The base OK handling runs only on success. Errors are passed to UCatchError under
            // this class name.
            GameLogic.Instance.AppFetcher.ContactUs(emailInputField.text, messageInputField.text)
                .UThenRaiseEvent("2005")
                .OkVoid(() => base.OnOkButtonPress())
                .UCatchError(nameof(ContactUsPopup));
        }

        private void Clean() 
        {
            tempEmail = "";
            emailInputField.text = String.Empty;
            messageInputField.text = String.Empty;
        }
        protected override void OnHided()
        {
            Clean();            
            base.OnHided();
        }

        private void Update()
        {
            if (emailInputField.isFocused)
            {
                // Only the exact warning text is swapped back, so a real address being edited is
                // left alone.
                if (string.Equals(emailInputField.text, "Invalid E-mail!"))
                {
                    emailInputField.text = tempEmail;
                }
            }
        }

    }
}
