/*
 * Offers the "daubAlert" item for coins: it shows the price and sends the player to the coin shop
 * when the balance is too low.
 */
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Shop;
using Assets.Scripts.UI.Utils;
using TalreBex;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;
using ImageText = TalreBex.UI.ImageText2;
using Context;

namespace Assets.Scripts.UI.Popups
{
    public class DaubAlertPurchasePopup : BasePopup
    {
        [SerializeField] private ImageText coinsPriceText;

        public void Init()
        {
            var offers = ContextLogic.IslandConfiguration.Offers;
            // With no offers, no "daubAlert" key, or a null entry, the price text is left
            // unchanged.
            if(offers == null || !offers.ContainsKey("daubAlert") || offers["daubAlert"] == null)
                return;
            
            coinsPriceText.SetText(TextFormatUtils.FormatNumber(offers["daubAlert"].Coins));
        }

        public override void OnOkButtonPress()
        {
            // Expects the "daubAlert" offer to exist. A balance below its price opens BuyPanel,
            // scrolls it to the coins anchor once it is shown, and skips the base OK handling.
            if (GameLogic.Instance.PlayerStorage.CoinsBalance <
                ContextLogic.IslandConfiguration.Offers["daubAlert"].Coins)
            {
                var purchasePopup = GameLogic.Instance.InitPopup("BuyPanel");
                (purchasePopup.Show(true))
                    .OkTaskVoid(() => (purchasePopup as BuyPanelPopup).MoveToAnchor("shop_coins"));
                
                return;
            }

            base.OnOkButtonPress();
        }
    }
}
