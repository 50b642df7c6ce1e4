/*
 * When showing, plays the purchase-failed sound and records an "appear" UI interaction for
 * FreebiesAlreadyBeenCollected, both before the base show logic runs.
 */
using Assets.Scripts.UI.Sound;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;

namespace Assets.Scripts.UI.Popups
{
    public class DejavuPopup : BasePopup
    {
        protected override void OnShowing()
        {
            PlaySoundPurchaseFailed();
            EventTrackingManager.UiInteraction("FreebiesAlreadyBeenCollected", "appear", "", gameObject);
            base.OnShowing();
        }

        private void PlaySoundPurchaseFailed()
        {
            // The path is passed on without a null check.
            var key = "General.PurchaseFailed";
            var path = LSingleton<SoundManger>.Instance.GetPath(key);
            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
        }
    }
}
