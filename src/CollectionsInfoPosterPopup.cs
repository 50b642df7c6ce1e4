/*
 * An info poster popup that plays the bingo popup open sound when showing and the close sound when
 * hiding, each before the base handling runs.
 */
using Assets.Scripts.UI.Sound;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;

public class CollectionsInfoPosterPopup : BasePopup
{
    protected override void OnShowing()
    {
        PlaySoundBingoPopupOpen();
        base.OnShowing();
    }

    protected override void OnHiding()
    {
        PlaySoundBingoPopupClose();
        base.OnHiding();
    }

    private void PlaySoundBingoPopupOpen()
    {
        var key = "BingoPopup.PopupOpen";
        var path = LSingleton<SoundManger>.Instance.GetPath(key);
        LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
    }

    private void PlaySoundBingoPopupClose()
    {
        var key = "BingoPopup.PopupClosed";
        var path = LSingleton<SoundManger>.Instance.GetPath(key);
        LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
    }
}
