/*
 * Update prompt: OK opens the update URL and quits the application. A close button is offered only
 * when the update is not forced and the game config is loaded, and the close callback runs on hide
 * under the same condition. Init must be called first, because both OK and hiding read the stored
 * update data.
 */
using System;

using Assets.Scripts.Game;

using TalreBex.UI.Canvas;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    public class ForceUpdatePopup : BasePopup
    {
        [SerializeField]
        private Button closeButton;

        private Game.ApiModels.Data.GameUpdateData gameUpdateData;

        private Action onCloseButton;

        public void Init(Game.ApiModels.Data.GameUpdateData data, Action callback)
        {
            this.onCloseButton = callback;
            this.closeButton.gameObject.SetActive(!data.IsForce && GameApp.HasGameConfig);

            this.gameUpdateData = data;
        }

        public override void OnOkButtonPress()
        {
            Application.OpenURL(this.gameUpdateData.UpdateUrl);
            Application.Quit();
        }

        protected override void OnHided()
        {
            base.OnHided();
            // Mirrors the visibility rule for the close button, so the callback fires only when
            // closing was allowed.
            if (!this.gameUpdateData.IsForce && GameApp.HasGameConfig && this.onCloseButton != null)
            {
                this.onCloseButton();
            }
        }
    }
}
