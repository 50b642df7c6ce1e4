/*
 * Adds the shared popup open sound when this popup starts showing and the close sound once it has
 * hidden, on top of the base popup behaviour, and nothing else. Each sound key is turned into a
 * path through the sound manager before it is played.
 */
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;
using Assets.Scripts.UI.Sound;

namespace Assets.Scripts.UI.Popups
{
    public class RateUsPopupContact : BasePopup
    {
        protected override void OnShowing()
        {
            base.OnShowing();
            PlaySoundBingoPopupOpen();
        }

        protected override void OnHided()
        {
            base.OnHided();
            PlaySoundBingoPopupClose();
        }

        private void PlaySoundBingoPopupOpen()
        {
            var key = "BingoPopup.PopupOpen";
            var path = SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0f, false);
        }

        private void PlaySoundBingoPopupClose()
        {
            var key = "BingoPopup.PopupClosed";
            var path = SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0f, false);
        }
    }
}
