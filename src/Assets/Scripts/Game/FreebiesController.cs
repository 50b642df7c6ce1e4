/*
 * Matches a promo code taken from a push deeplink against the configured freebies and shows the
 * popup for the outcome. CheckFreebies copies any pending DDNA push deeplink into
 * DeltaPushPromocode, prefers it over AppsflyerPushPromocode, looks the code up with GetPromoData,
 * and then checks the player's collected freebies before IsFreebieAvailable asks the server. The
 * two code fields are shared state between calls. They are cleared once the code has been dealt
 * with, so an unresolved code stays pending for a later call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using TalreBex;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using DeltaDNA;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.Game;
using Newtonsoft.Json;

namespace Assets.Scripts.Game
{
    public class PushNotificationData
    {
        public PushNotificationData()
        {
            
        }

        public string deeplink { get; set; }
    }

    public class FreebiesController
    {
        private readonly Func<List<FreebieConfigType>> freebiesFunc;

        /// <summary>
        /// Set from the platform notification when one arrives; takes priority over the AppsFlyer code
        /// when both are present.
        /// </summary>
        public string DeltaPushPromocode = String.Empty;

        /// <summary>
        /// Not assigned in this class except to clear it; CheckFreebies uses it only when
        /// DeltaPushPromocode is empty.
        /// </summary>
        public string AppsflyerPushPromocode = String.Empty;

        public FreebiesController(Func<List<FreebieConfigType>> freebiesFunc)
        {
            this.freebiesFunc = freebiesFunc;
        }

        /// <summary>
        /// Logs every configured freebie at error level, one line per entry, using a fresh list
        /// from the supplier.
        /// </summary>
        public void ShowDebugInfo()
        {
            Debug.LogError("Freebies Data Debug Info:");

            foreach (var item in freebiesFunc())
            {
                Debug.LogError("PromoCode: " + item.PromoCode +
                               " Creation: " + item.CreationTimestamp +
                               " Expiration: " + item.ExpirationTimestamp +
                               " GiftName: " + item.GiftName +
                               " GiftSource: " + item.GiftSource +
                               " GiftType: " + item.GiftType +
                               " IsActive: " + item.IsActive +
                               " MaxUsages: " + item.MaxUsages +
                               " Claim amount: " + item.ClaimAmount +
                               " Reward.Coins: " + item.Reward.Coins
                );
            }
        }

        public void CheckFreebies()
        {
            // Get DDNA deeplink
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (!String.IsNullOrEmpty(DDNA.Instance.IosNotifications.PushDeeplinkData))
                {
                    DeltaPushPromocode = DDNA.Instance.IosNotifications.PushDeeplinkData;
                }
                // The SDK field is cleared after it is copied, so one push deeplink is taken only
                // once across repeated calls. An empty SDK field leaves any earlier
                // DeltaPushPromocode in place.
                DDNA.Instance.IosNotifications.PushDeeplinkData = String.Empty;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                if (!String.IsNullOrEmpty(DDNA.Instance.AndroidNotifications.PushDeeplinkData))
                {
                    DeltaPushPromocode = DDNA.Instance.AndroidNotifications.PushDeeplinkData;
                }
                DDNA.Instance.AndroidNotifications.PushDeeplinkData = String.Empty;
            }

            // check deeplinks
            if (String.IsNullOrEmpty(DeltaPushPromocode) && String.IsNullOrEmpty(AppsflyerPushPromocode))
            {
                return;
            }

            string promo = String.Empty;
            if (!String.IsNullOrEmpty(DeltaPushPromocode))
            {
                promo = DeltaPushPromocode;
            }
            else
            {
                promo = AppsflyerPushPromocode;
            }

            FreebieConfigType promoData = GetPromoData(promo);

            // An unknown code returns without clearing either field, so the same code is looked up
            // again on the next CheckFreebies call, for example once the freebie list supplier
            // returns a list that contains it.
            if (promoData == null)
            {
                return;
            }

            // A code the player already collected shows the Dejavu popup whether or not the
            // freebie is still active, because this check comes before IsActive.
            if (GameLogic.Instance.PlayerStorage.HasPlayerCollectedFreebie(promo))
            {
                DejavuPopup popup = PopupsContainer.Get<DejavuPopup>("Popup.Dejavu");
                popup.Show(true);
                DeltaPushPromocode = String.Empty;
                AppsflyerPushPromocode = String.Empty;
            }
            else if (promoData != null && promoData.IsActive)
            {
                // The codes are cleared in the continuation handed to TaskHelpersThen.OkVoid, so
                // they stay set while the server request is pending.
                TaskHelpersThen.OkVoid(IsFreebieAvailable(promoData),
                   () =>
                    {
                        DeltaPushPromocode = String.Empty;
                        AppsflyerPushPromocode = String.Empty;
                    }
                );
            }
            else
            {
                // Reached when the freebie exists but IsActive is false; the codes are cleared so
                // the inactive code is not retried.
                WhoopsiePopup popup = PopupsContainer.Get<WhoopsiePopup>("Popup.Whoopsie");
                popup.Show(true);
                DeltaPushPromocode = String.Empty;
                AppsflyerPushPromocode = String.Empty;
            }
        }

        /// <summary>
        /// Scans the current list from freebiesFunc in order and returns the first entry whose
        /// PromoCode equals the argument by ordinal, case-sensitive string comparison. It returns
        /// null when nothing matches or the list is empty.
        /// </summary>
        public FreebieConfigType GetPromoData(string promoCode)
        {
            FreebieConfigType result = null;

            foreach (var item in freebiesFunc())
            {
                if (item.PromoCode == promoCode)
                {
                    result = item;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Null input gives an already finished task holding false. Otherwise the server's freebie
        /// data for the promo code decides which popup opens: ChaChing, set up with promoData, when
        /// IsAvailable is true, and Whoopsie when it is not.
        /// </summary>
        public Task<BoolClass> IsFreebieAvailable(FreebieConfigType promoData)
        {
            if (promoData == null)
            {
                return Task.FromResult<BoolClass>(false);
            }
            
            return TaskHelpersThen.OkTaskResult(GameLogic.Instance.AppFetcher.GetFreebieData(promoData.PromoCode),
                (res) =>
                {
                    bool isFreebieAvailable = res.Result.IsAvailable;
                    if (isFreebieAvailable)
                    {
                        ChaChingPopup popup = PopupsContainer.Get<ChaChingPopup>("Popup.Chaching");
                        popup.Init(promoData);
                        popup.Show(true);
                    }
                    else
                    {
                        WhoopsiePopup popup = PopupsContainer.Get<WhoopsiePopup>("Popup.Whoopsie");
                        popup.Show(true);
                    }
                    
                    // Both branches yield true, so the result only says that the check ran and a
                    // popup was shown, not that the freebie was available.
                    return Task.FromResult<BoolClass>(true);
                });            
        }
    }
}
