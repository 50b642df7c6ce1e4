/*
 * Builds the coins shop as one row per offer, cloned from a prefab under this transform, with the
 * same initialize, build and reset cycle as the boosters panel. Only the rows' low-credits
 * callback is wired, and it is forwarded to OnBadCreditsBalanceAction; OnBadCoinsBalanceAction is
 * never raised here.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Shop.Panels.Items;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using UnityEngine;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace Assets.Scripts.UI.Shop.Panels
{
    public class CoinsShopPanel : MonoBehaviour, IBuyPanelPopup
    {
        public UnityAction OnBadCoinsBalanceAction { get; set; }
        public UnityAction OnBadCreditsBalanceAction { get; set; }
        public Color titleColor;
        public Color countColor;
        PopupConfiguration configuration;
        [SerializeField]
        OfferItemPanel prefab;
        [SerializeField]
        Sprite[] icons;

        /// <summary>
        /// Rows owned by this panel; only CreateInstances adds to it and only Reset empties it.
        /// </summary>
        readonly List<OfferItemPanel> offerItemsInstances = new List<OfferItemPanel>();

        public string Type
        {
            get { return "shop_coins"; }
        }

        public RectTransform RectTransformThis { get; set; }

        public string Template
        {
            get { return string.Empty; }
        }

        public string Title
        {
            get { return string.Empty; }
        }

        public string PopupID { get; set; }

        public bool IsAppear { get; set; }

        public Task<BoolClass> ActionTask
        {
            // Already completed with BoolClass.False, so callers never wait on this panel.
            get { return Task.FromResult(BoolClass.False); }
        }

        /// <summary>
        /// Throws on null, does nothing for the configuration already held, and resets before
        /// rebuilding for a new one; an argument that is not a PopupConfiguration becomes null
        /// through the as-cast.
        /// </summary>
        public void InititializeConfiguration(IUIElementConfiguration popupConfiguration)
        {
            if (popupConfiguration == null)
            {
                throw new Exception("null configuration is not valid");
            }

            if (configuration == popupConfiguration)
            {
                return;
            }

            if (configuration != null)
            {
                Reset();
            }

            RectTransformThis = GetComponent<RectTransform>();
            configuration = popupConfiguration as PopupConfiguration;
            CreateInstances();
        }

        void CreateInstances()
        {
            for (var i = 0; i < configuration.OfferList.Count; i++)
            {
                var item = configuration.OfferList[i];
                // Ad-backed offers are skipped while no ad is available for the coin shop trigger.
                if (item.AdvertisingOffer && !AdvertisementManager.Instance.IsAdAvailable(AdvertisementTrigger.CoinShop))
                {
                    continue;
                }
                var instance = Instantiate(prefab);
                instance.Init(item, null, configuration.Id, ShopPanelType.Coins);
                instance.UpdateColorScheme(titleColor, countColor);
                instance.onBadCreditsBalanceAction = OnBadBalanceHandler;

                instance.transform.SetParent(transform);

                // Parenting keeps the world transform, so the local scale is forced back to 1
                // here.
                instance.transform.localScale = new Vector3(1, 1, 1);

                offerItemsInstances.Add(instance);
            }
        }

        /// <summary>
        /// Forwards to the public action only when one is set; otherwise the signal is dropped.
        /// </summary>
        void OnBadBalanceHandler()
        {
            if (OnBadCreditsBalanceAction != null)
            {
                OnBadCreditsBalanceAction();
            }
        }

        /// <summary>
        /// Nulls the configuration so the next initialization rebuilds, then unhooks each row's
        /// credits callback and destroys the row immediately.
        /// </summary>
        public void Reset()
        {
            configuration = null;
            foreach (var item in offerItemsInstances)
            {
                item.onBadCreditsBalanceAction = null;
                DestroyImmediate(item.gameObject);
            }
            offerItemsInstances.Clear();
        }
    }
}
