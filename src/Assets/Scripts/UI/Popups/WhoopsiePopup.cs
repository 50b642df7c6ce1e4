/*
 * As it starts showing, plays the purchase-failed sound effect and records a "FreebiesExpired"
 * appear interaction for tracking. Both happen before the base class's own showing logic runs.
 */
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;
using UnityEngine;
using Assets.Scripts.UI.Sound;
using TalreBex.UI;
using TeldaRen;

namespace Assets.Scripts.UI.Popups
{
    public class WhoopsiePopup : BasePopup
    {
        protected override void OnShowing()
        {
            PlaySoundPurchaseFailed();
			
            EventTrackingManager.UiInteraction("FreebiesExpired", "appear", string.Empty, gameObject);
			
            base.OnShowing();
        }
        
        private void PlaySoundPurchaseFailed()
        {
            string soundID = "General.PurchaseFailed";
            var path = SoundManger.Instance.GetPath(soundID);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }
    }
}
