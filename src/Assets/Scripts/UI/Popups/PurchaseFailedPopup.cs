/*
 * Shows a failed-purchase popup that remembers which shop offer failed, so the player can retry it
 * or open a contact popup. SetItem stores the offer, and OnHided clears it, so it has to be set
 * again for each showing. Try again hides the popup, waits for the hide to finish, then starts
 * BuyShopOffer on the stored offer after tagging where the purchase came from. With no stored
 * offer it only hides. A failure sound plays as the popup is shown.
 */
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using Facebook.Unity;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    public class PurchaseFailedPopup : BasePopup
    {
        [SerializeField] private Button tryAgainButton;
        [SerializeField] private Button supportButton;
        private OfferItemConfiguration offerItemConfiguration;
        protected override void Awake()
        {
            base.Awake();

            tryAgainButton.onClick.AddListener(OnTryAgainButtonClicked);
            supportButton.onClick.AddListener(OnSupportButtonClicked);
        }

        protected override void OnHided()
        {
            base.OnHided();
            offerItemConfiguration = null;
        }

        public void SetItem(OfferItemConfiguration item)
        {
            offerItemConfiguration = item;
        }
        
        private void OnTryAgainButtonClicked()
        {
            if (offerItemConfiguration != null)
            {
                // The offer is copied to a local so the callback still has it even if OnHided
                // clears the field while the popup hides.
                var tempOffer = offerItemConfiguration;
                HideAndWaitFinish(true)
                    .OkVoid(() =>
                    {
                        offerItemConfiguration = null;
                        // Set just before the purchase call, so tracking records this popup as the
                        // place the purchase started.
                        EventTrackingManager.PlaceOfPurchase = "PurchaseFailedPopup";
                        ErrorHandlerHelpers.UCatchError(GameLogic.Instance.BuyShopOffer(tempOffer), "BuyShopOffer");
                    });
            }
            else
            {
                // With no offer there is nothing to retry, so try again acts as a plain close.
                Hide();
            }
        }

        private void OnSupportButtonClicked()
        {
            var popup = PopupsContainer.Get("Popup.ContactUs");
            popup.Show();
        }

        protected override void OnShown()
        {
            PlaySoundPurchaseFailed();
            base.OnShown();
        }
        
        private void PlaySoundPurchaseFailed()
        {
            var key = "General.PurchaseFailed";
            var path = SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0f, false);
        }
    }
}
