/*
 * Fills a special-offer card. Init shows the title, the new price and, when not blank, the old
 * price. It then toggles the coins, bingo credits and boosters views by whether each amount is
 * positive. OnBuyButtonPress only calls the close action stored by Init.
 */
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Utils;
using TalreBex.UI;
using TeldaRen;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferWidget : BaseOfferWidget
{
    [SerializeField] private Text oldPrice;
    [SerializeField] private Text newPrice;
    [SerializeField] private Text description;
    [SerializeField] private ImageText2 coinsAmount;
    [SerializeField] private ImageText2 bingoCreditsAmount;
    [SerializeField] private ImageText2 boostersAmount;
    [SerializeField] private RectTransform coinsView;
    [SerializeField] private RectTransform bingoCreditsView;
    [SerializeField] private RectTransform boostersView;
    [SerializeField] private RectTransform oldPriceView;
    
    private OfferItemConfiguration purchaseOffer;
    /// <summary>
    /// Set by Init after the null check, so a button press before a successful Init throws
    /// NullReferenceException.
    /// </summary>
    private System.Action closePopup;

    public override void Init(OfferItemConfiguration offer, System.Action closeAction)
    {
        if (offer == null)
        {
            // A null offer logs an error and hides the card, leaving the stored fields unchanged.
            LLogger.Current.Error("SpecialOfferWidget.Init with null");
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        closePopup = closeAction;
        purchaseOffer = offer;
        description.text = offer.Title;
        oldPrice.text = offer.OldPriceText;
        newPrice.text = offer.PriceText;

        // Whitespace-only text counts as blank, so "  " hides the old price view.
        if (offer.OldPriceText.Trim() == string.Empty)
        {
            oldPriceView.gameObject.SetActive(false);
        }
        else
        {
            oldPriceView.gameObject.SetActive(true);
        }
        
        // Amounts of zero or below hide their view, so the card shows only the rewards the offer
        // carries.
        if (offer.Reward.Coins > 0)
        {
            coinsView.gameObject.SetActive(true);
            coinsAmount.SetText(TextFormatUtils.FormatNumber(offer.Reward.Coins));
        }
        else
        {
            coinsView.gameObject.SetActive(false);
        }
        
        if (offer.Reward.BingoCredits > 0)
        {
            bingoCreditsView.gameObject.SetActive(true);
            bingoCreditsAmount.SetText(TextFormatUtils.FormatNumber(offer.Reward.BingoCredits));
        }
        else
        {
            bingoCreditsView.gameObject.SetActive(false);
        }

        if ((offer.Reward.BoostersRestriction != null && offer.Reward.BoostersRestriction.Count > 0) ||
            (offer.Reward.SpecificBoosters != null && offer.Reward.SpecificBoosters.Count > 0))
        {
            boostersView.gameObject.SetActive(true);
            // Here every restriction entry and every specific-booster entry counts as one,
            // whatever its quantity. Two restriction entries and three specific entries show 5.
            int boostersCount = 0;
            if (offer.Reward.BoostersRestriction != null && offer.Reward.BoostersRestriction.Count > 0)
            {
                boostersCount += offer.Reward.BoostersRestriction.Count;
            }
            if (offer.Reward.SpecificBoosters != null && offer.Reward.SpecificBoosters.Count > 0)
            {
                boostersCount += offer.Reward.SpecificBoosters.Count;
            }
            boostersAmount.SetText(TextFormatUtils.FormatNumber(boostersCount));
        }
        else
        {
            boostersView.gameObject.SetActive(false);
        }
    }

    public void OnBuyButtonPress()
    {
        closePopup();
    }
}
