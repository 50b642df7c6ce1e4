/*
 * Shows an error text with copy and restart actions. In a live build with no debug flag set, it
 * gives way to the connection error popup.
 */
using System;
using TalreBex.UI.Canvas;
using Assets.Scripts.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    public class ErrorPopup : BasePopup , IErrorPopup
    {
        public Text TextFild;

        private string fullText;

        public void SetText(string text)
        {
            fullText = text ?? string.Empty;

            // Only the first 10000 characters are shown, while fullText keeps the whole text for
            // copying.
            string resultText = fullText.Length > 10000
                ? fullText.Substring(0, 10000)
                : fullText;

            TextFild.text = resultText;
        }

        protected override void OnShowing()
        {
            // isAllow is true only when the environment is "live" and none of the debug or
            // development flags, nor an IS_DEBUG define, is set. In that case this popup hides and
            // the connection error popup shows fullText instead.
            bool isAllow = !(GameApp.EnvironmentName != "live" ||
                           GameApp.IsUnityDebugBuild || GameApp.IsUnityDevelopment ||
                           GameApp.IsRuntimeDebug || GameApp.DefinesList.Contains("IS_DEBUG"));
            if (!isAllow)
            {
                base.OnShowing();
            }
            else
            {
                Hide();
                PopupHelper.ShowConnectionErrorPopup(fullText, null);
            }
        }

        public override void OnOkButtonPress()
        {
            // The game restarts before the base OK handling runs.
            GameLogic.Restart();
            base.OnOkButtonPress();
        }

        public void OnCopyButtonPress()
        {
            if (TextFild != null)
            {
                UniClipboard.UniClipboard.SetText(fullText);
            }
        }
    }
}
