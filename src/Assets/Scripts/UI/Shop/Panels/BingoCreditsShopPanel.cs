/*
 * Fills the bingo credits tab with one offer item per configured offer, skipping advertising
 * offers when no ad is ready for the bingo credit shop trigger. Initialization ignores a repeated
 * call with the same configuration, clears earlier items when the configuration differs, and then
 * rebuilds. Reset destroys the items and forgets the configuration.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Shop.Panels.Items;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.UI.Shop.Panels
{
    public class BingoCreditsShopPanel: MonoBehaviour, IBuyPanelPopup, IConfigurablePopup
    {
        public UnityEngine.Color titleColor;
        public UnityEngine.Color countColor;
        [SerializeField]
        private OfferItemPanel prefab;
        [SerializeField] 
        private Sprite[] icons;

        private readonly List<OfferItemPanel> offerItemsInstances = new List<OfferItemPanel>();
        private PopupConfiguration configuration;

        public UnityAction OnBadCoinsBalanceAction { get; set; }

        public UnityAction OnBadCreditsBalanceAction { get; set; }

        public RectTransform RectTransformThis { get; set; }

        public string Type { get { return "shop_bingo_credits"; } }
        public string PopupID { get; set; }
        public string Template { get { return string.Empty; } }
        public string Title { get { return string.Empty; } }
        public bool IsAppear { get; set; }
        public Task<BoolClass> ActionTask { get { return Task.FromResult(BoolClass.False); } }

        public void InititializeConfiguration(IUIElementConfiguration popupConfiguration)
        {
            // A null configuration is rejected with an exception before any state changes.
            if (popupConfiguration == null)
            {
                throw new System.Exception("null configuration is not valid");
            }

            // This is a reference comparison: the same configuration object leaves the existing
            // items untouched.
            if (configuration == popupConfiguration)
            {
                return;
            }

            if (configuration != null)
            {
                this.Reset();
            }

            configuration = popupConfiguration as PopupConfiguration;
            RectTransformThis = GetComponent<RectTransform>();
            CreateInstances();
        }

        private void CreateInstances()
        {

            for (var i = 0;i < configuration.OfferList.Count;i++)
            {
                var offerData = configuration.OfferList[i];
                if (offerData.AdvertisingOffer)
                {
                    if (!DeltaDNA.Singleton<AdvertisementManager>.Instance.IsAdAvailable(AdvertisementTrigger.BingoCreditShop))
                    {
                        continue;
                    }
                }
                var item = Instantiate(prefab);
                item.Init(offerData, null, configuration.Id,ShopPanelType.BingoCredits);
                item.UpdateColorScheme(titleColor, countColor);
                // Items report a low balance through OnBadBalanceHandler, which forwards to
                // OnBadCoinsBalanceAction only when it is set.
                item.onBadCoinsBalanceAction = OnBadBalanceHandler;
                // SetParent keeps world scale by default, so the scale is set back to 1 after the
                // item moves under this panel.
                item.transform.SetParent(transform);
                item.transform.localScale = new Vector3(1,1,1);
                offerItemsInstances.Add(item);

            }
        }

        private void OnBadBalanceHandler()
        {
            if (OnBadCoinsBalanceAction != null)
            {
                OnBadCoinsBalanceAction();
            }
        }

        public void Reset()
        {
            // Clearing the configuration lets the next initialization rebuild even with the same
            // object. Each handler is detached before its item is destroyed.
            configuration = null;
            foreach (var item in offerItemsInstances)
            {
                item.onBadCoinsBalanceAction = null;
                DestroyImmediate(item.gameObject);
            }
            offerItemsInstances.Clear();
        }
    }
}
