/*
 * An info popup that plays open and close sounds and, while open, borrows a collection button from
 * the buy-card screen into its own window. SetNewParent moves the button in and makes a click on
 * it close this popup. Closing puts the button back as the first child of its old parent and
 * removes that click handler.
 */
using Assets.Scripts.UI.BuyCard;
using Assets.Scripts.UI.Sound;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;
using UnityEngine;

public class CollectionsInfoArrowPopup : BasePopup
{   
    [SerializeField] private RectTransform windowRt;

    private RectTransform parentInBuyCard;
    private RectTransform buttonRt;
    private CollectionButton collectionButton;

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

    public void SetNewParent(RectTransform parentRt, RectTransform buttonRt, CollectionButton collectionButton)
    {
        // The old parent is remembered so closing can restore the button. It is reset to null
        // there, so the restore runs only once per SetNewParent.
        parentInBuyCard = parentRt;
        this.buttonRt = buttonRt;
        this.buttonRt.SetParent(windowRt);
        this.collectionButton = collectionButton;
        // Paired with the -= in OnCloseButtonPress, so repeated shows do not stack handlers.
        collectionButton.OnClick += OnCloseButtonPress;
    }

    public override void OnCloseButtonPress()
    {
        if (parentInBuyCard != null)
        {
            buttonRt.SetParent(parentInBuyCard);
            buttonRt.SetAsFirstSibling();
            collectionButton.OnClick -= OnCloseButtonPress;
            parentInBuyCard = null;
        }
        base.OnCloseButtonPress();
    }
}
