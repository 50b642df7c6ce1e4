/*
 * Builds the daub alert shop as one row per offer, cloned from a prefab under this transform. Each
 * row's low-coins and low-credits signals are relayed to the matching public actions.
 * InititializeConfiguration guards against null and repeated configurations, resets any earlier
 * rows, then calls CreateInstances. Reset destroys the rows and clears the list so the next
 * configuration starts empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Shop.Panels.Items;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Shop.Panels
{
    public class DaubAlertShopPanel : MonoBehaviour, IBuyPanelPopup
    {
        public Color titleColor;
        public Color countColor;
        PopupConfiguration configuration;
        [SerializeField]
        OfferItemPanel prefab;
        [SerializeField]
        Sprite[] icons;
        /// <summary>
        /// Rows owned by this panel; only CreateInstances adds to it and only Reset removes from
        /// it.
        /// </summary>
        readonly List<OfferItemPanel> offerItemsInstances = new List<OfferItemPanel>();

        public UnityAction OnBadCoinsBalanceAction { get; set; }
        public UnityAction OnBadCreditsBalanceAction { get; set; }
        public RectTransform RectTransformThis { get; set; }

        public string Type
        {
            get { return "shop_daubalert"; }
        }

        public string PopupID { get; set; }

        public string Template
        {
            get { return string.Empty; }
        }

        public string Title
        {
            get { return string.Empty; }
        }

        public bool IsAppear { get; set; }

        public Task<BoolClass> ActionTask
        {
            // Already completed with BoolClass.False, so awaiting it returns at once.
            get { return Task.FromResult(BoolClass.False); }
        }

        /// <summary>
        /// Null throws, the same configuration returns early, and a different one first resets the
        /// old rows; the as-cast yields null for anything but a PopupConfiguration.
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
                // Rows for ad offers appear only if an ad is available for the daub alert trigger
                // at build time; this panel does not check availability again afterwards.
                if (item.AdvertisingOffer && !AdvertisementManager.Instance.IsAdAvailable(AdvertisementTrigger.DaubAlertShop))
                {
                    continue;
                }
                var instance = Instantiate(prefab);
                instance.Init(item, null, configuration.Id, ShopPanelType.DaubAlert);
                instance.UpdateColorScheme(titleColor, countColor);
                instance.onBadCoinsBalanceAction = OnBadCoinsBalanceHandler;
                instance.onBadCreditsBalanceAction = OnBadCreditsBalanceHandler;

                instance.transform.SetParent(transform);

                // SetParent keeps the world transform, so the local scale is reset to 1.
                instance.transform.localScale = new Vector3(1, 1, 1);

                offerItemsInstances.Add(instance);
            }
        }

        /// <summary>
        /// Forwards only when a listener is set, so rows can fire before one is attached.
        /// </summary>
        void OnBadCoinsBalanceHandler()
        {
            if (OnBadCoinsBalanceAction != null)
            {
                OnBadCoinsBalanceAction();
            }
        }

        void OnBadCreditsBalanceHandler()
        {
            if (OnBadCreditsBalanceAction != null)
            {
                OnBadCreditsBalanceAction();
            }
        }

        public void Reset()
        {
            // Cleared first so a later call with the same object is not treated as a no-op.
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
