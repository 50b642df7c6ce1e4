/*
 * Shows one player balance, selected by the serialized type, and opens the shop scrolled to the
 * matching section. Init resubscribes to that type's balance-changed event and draws the current
 * value. Every change event redraws by reading storage again, ignoring the event payload.
 * OnDestroy removes the handler only while player storage still exists.
 */
using System;
using Assets.Scripts.Game;
using Assets.Scripts.UI.Shop;
using Assets.Scripts.UI.Utils;
using TalreBex.UI.Canvas;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Sequence = DG.Tweening.Sequence;
using TalreBex;

namespace Assets.Scripts.UI.Lobby
{
    public class CurrencyView : MonoBehaviour
    {
        [SerializeField]
        private Button buyButton;
        [SerializeField]
        private Text currencyText;

        [SerializeField]
        private CurrencyType type;
        public enum CurrencyType { Coins, BingoCredits, Boosters };

        /// <summary>
        /// Starts with an empty handler so the event can be invoked without a null check.
        /// </summary>
        public event Action BuyButtonClicked = () => { };

        private void Awake()
        {
            buyButton.onClick.AddListener(OnBuyButtonClicked);
        }

        private void OnDestroy()
        {
            // UnSubscribe dereferences GameLogic.Instance.PlayerStorage, so it is skipped once
            // either is gone.
            if (GameLogic.Instance != null && GameLogic.Instance.PlayerStorage != null)
                UnSubscribe();
        }

        public void Init()
        {

            // Without game logic or player storage, Init does nothing and the text keeps its
            // previous value.
            if (GameLogic.Instance == null || GameLogic.Instance.PlayerStorage == null)
                return;

            // Removing the handler before adding it keeps repeated Init calls from adding
            // duplicates; removing a handler that was never added has no effect in C#.
            UnSubscribe();
            Subscribe();
            SetManualy();
        }

        private void SetManualy()
        {
            switch (type)
            {
                case CurrencyType.Coins:
                    // Coins and bingo credits go through FormatNumber with identical arguments,
                    // while boosters show the plain count.
                    currencyText.text = TextFormatUtils.FormatNumber(GameLogic.Instance.PlayerStorage.CoinsBalance, true, 1000000, 1000);
                    break;
                case CurrencyType.BingoCredits:
                    currencyText.text = TextFormatUtils.FormatNumber(GameLogic.Instance.PlayerStorage.BingoCreditsBalance, true, 1000000, 1000);
                    break;
                case CurrencyType.Boosters:
                    currencyText.text = GameLogic.Instance.PlayerStorage.TotalBoostersCount.ToString();
                    break;
                default:
                    break;
            }
        }

        private void Subscribe()
        {
            switch (type)
            {
                case CurrencyType.Coins:
                    GameLogic.Instance.PlayerStorage.CoinsBalanceChanged += SetCurrency;
                    break;
                case CurrencyType.BingoCredits:
                    GameLogic.Instance.PlayerStorage.BingoCreditsBalanceChanged += SetCurrency;
                    break;
                case CurrencyType.Boosters:
                    GameLogic.Instance.PlayerStorage.BoostersBalanceChanged += SetCurrency;
                    break;
                default:
                    break;
            }
        }

        private void UnSubscribe()
        {
            switch (type)
            {
                case CurrencyType.Coins:
                    GameLogic.Instance.PlayerStorage.CoinsBalanceChanged -= SetCurrency;
                    break;
                case CurrencyType.BingoCredits:
                    GameLogic.Instance.PlayerStorage.BingoCreditsBalanceChanged -= SetCurrency;
                    break;
                case CurrencyType.Boosters:
                    GameLogic.Instance.PlayerStorage.BoostersBalanceChanged -= SetCurrency;
                    break;
                default:
                    break;
            }
        }

        private void OnBuyButtonClicked()
        {
            // The popup is cast to BuyPanelPopup and first moved to the anchor for this currency
            // type; Show is chained after the move task.
            BasePopup popup = GameLogic.Instance.InitPopup("BuyPanel");
            string anchorName = null;
            switch (type)
            {
                case CurrencyType.Coins:
                    anchorName = "shop_coins";
                    break;
                case CurrencyType.BingoCredits:
                    anchorName = "shop_bingo_credits";
                    break;
                case CurrencyType.Boosters:
                    anchorName = "shop_boosters";
                    break;
            }

            (popup as BuyPanelPopup).MoveToAnchor(anchorName).OkTaskVoid(() => popup.Show());
        }

        /// <summary>
        /// The passed value is ignored; the text is rebuilt from storage.
        /// </summary>
        public void SetCurrency(object value)
        {
            SetManualy();
        }
    }
}
