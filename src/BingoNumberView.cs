/*
 * Draws one bingo cell as a number text plus an icon chosen from the cell's state, and daubs the
 * cell when asked. Subclasses change the looks by overriding the virtual setters.
 */
using System;
using Assets.Scripts;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BingoNumberView : MonoBehaviour
{
    public Text NubmerText;
    public Image IconImage;
    public Sprite MarkSprite;
    public Sprite InstantSprite;
    public Sprite ExtraCoinsSprite;
    public Sprite GoldenBagSprite;
    public Sprite FreeSprite;


    Bingo.BingoRoundLogic.CardCell bingoCell;
    public virtual void SetCellView(Bingo.BingoRoundLogic.CardCell cell)
    {
        bingoCell = cell;
            
        UpdateView();
    }

    /// <summary>
    /// Restores the default look first (icon and text shown, text black) because each setter
    /// changes only part of it. The checks run in order: marked, free, marked before its ball was
    /// called, then spot type, then plain.
    /// </summary>
    protected virtual void UpdateView()
    {
        if (bingoCell == null)
        {
            return;
        }
        IconImage.gameObject.SetActive(true);
        NubmerText.gameObject.SetActive(true);
        NubmerText.color = Color.black;

        SetNumber();

        if (bingoCell.IsMarked)
        {
            SetMarked();
        }
        else if (bingoCell.IsFree)
        {
            SetFree();
        }
        else if (bingoCell.IsMarkedBeforeBallCalled)
        {
            SetBadMarked();
        }
        else if (!string.IsNullOrEmpty(bingoCell.SpotType))
        {
            switch (bingoCell.SpotType)
            {
                case "instant_spot":
                    SetInstant();
                    break;
                case "coins_spot":
                    SetExtraCoins();
                    break;
                case "golden_bag_spot":
                    SetGoldenBag();
                    break;
                case "xp_spot":
                    SetExtraExp();
                    break;
                // An unknown spot type changes nothing more, so the icon stays shown with its
                // current sprite.
                default:
                    break;
            }
        }
        else
        {
            SetNormal();
        }
            
    }

    /// <summary>
    /// Empty hooks for subclasses; UpdateView does not call them.
    /// </summary>
    protected virtual void BadMarkAnimation()
    {

    }

    protected virtual void MarkAnimation()
    {

    }

    protected virtual void FreeAnimation()
    {
            
    }

    protected virtual void SetNormal()
    {
        IconImage.gameObject.SetActive(false);
    }

    protected virtual void SetNumber()
    {
        NubmerText.text = bingoCell.Number.ToString();
    }

    protected virtual void SetBadMarked()
    {
        IconImage.sprite = MarkSprite;
    }

    protected virtual void SetMarked()
    {
        IconImage.sprite = MarkSprite;
    }

    protected virtual void SetFree()
    {
        NubmerText.gameObject.SetActive(false);
        IconImage.sprite = FreeSprite;
    }

    protected virtual void SetInstant()
    {
        IconImage.sprite = InstantSprite;
    }
    protected virtual void SetGoldenBag()
    {
        IconImage.sprite = GoldenBagSprite;
    }

    /// <summary>
    /// Base XP spot look: no icon, red number.
    /// </summary>
    protected virtual void SetExtraExp()
    {
        IconImage.gameObject.SetActive(false);
        NubmerText.color = Color.red;
    }

    protected virtual void SetExtraCoins()
    {
        IconImage.sprite = ExtraCoinsSprite;
    }

    /// <summary>
    /// Daubs this cell with a timestamp from the pausable game clock; does nothing without an
    /// active round.
    /// </summary>
    public virtual void MarkCell()
    {
        var round = GameLogic.Instance.BingoIsland.ActiveBingoRound;
        if (round == null)
        {
            return;
        }
            
        var now = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
        round.Daub(bingoCell, now);
    }
}
