/*
 * Swaps two base looks: XP spots get an icon sprite, and instant spots get cyan text instead.
 */
using UnityEngine;

public class MiniBingoNumberView : BingoNumberView
{
    public Sprite ExtraExpSprite;

    protected override void SetExtraExp()
    {
        IconImage.sprite = ExtraExpSprite;
    }

    protected override void SetInstant()
    {
        IconImage.gameObject.SetActive(false);
        NubmerText.color = Color.cyan;
    }
}
