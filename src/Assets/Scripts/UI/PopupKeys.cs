/*
 * Gathers the popup identifiers as public string constants and lets code enumerate them at run
 * time through GetKeys. Some values carry a "Popup." prefix and some do not, and a constant's name
 * need not match its value (HourlyBonusPopup holds "Popup.HourlyBonus"). Any lookup therefore has
 * to use the value rather than the name.
 */
namespace Assets.Scripts.UI
{
    using System.Collections.Generic;
    using System.Reflection;
    using TalreBex.UI.Canvas;

    [StringConst("ui-key")]
    public static class PopupKeys
    {
        /// <summary>
        /// Values should stay distinct, because GetKeys returns values and a duplicate would appear
        /// twice in its list.
        /// </summary>
        public const string P0000_UpdateNotification = "Update";
        public const string P0001_MaintenanceNotification = "Maintenance";
        public const string Settings = "Settings";
        public const string PurchaseComplete = "PurchaseComplete";
        public const string PurchaseFailed = "PurchaseFailed";
        public const string BuyPanel = "BuyPanel";
        public const string CommingSoon = "CommingSoon";
        public const string GameResult = "GameResult";
        public const string LevelUp = "Popup.LevelUp";
        public const string UnlockedRoom = "Popup.UnlockedRoom";
        public const string ContactUs = "Popup.ContactUs";
        public const string ConfirmAccountMerge = "Popup.ConfirmAccountMerge";
        public const string ConfirmLogout = "Popup.ConfirmLogout";
        public const string ConfirmBingoLeft = "Popup.ConfirmBingoLeft";
        public const string HourlyBonusPopup = "Popup.HourlyBonus";
        public const string FacebookBonusPopup = "Popup.FacebookBonus";
        public const string CloseAppPopup = "Popup.CloseApp";
        public const string RateUsPopup = "Popup.RateUs";
        public const string CollectionOnIslandPopup = "Popup.CollectionOnIsland";
        public const string CollectionOnMapPopup = "Popup.CollectionOnMap";
        public const string CollectionCompletedPopup = "Popup.CollectionCompleted";
        public const string RateUsPopupRate = "Popup.RateUsRate";
        public const string RateUsPopupContact = "Popup.RateUsContact";
        
        public const string StarterPackPopup = "Popup.StarterPack";
        public const string SpecialSalePopup = "Popup.SpecialSale";
        public const string SlotSummaryPopup = "Popup.SlotSummary";
        public const string OneOpenPopup = "Popup.OneOpen";
        public const string DaubAlertPurchasePopup = "Popup.DaubAlertPurchase";

        public const string CollectionsInfoPosterPopup = "Popup.CollectionInfoPoster";
        public const string CollectionsInfoArrowPopup = "Popup.CollectionsInfoArrow";

        public const string TakeTheDealSummaryPopup = "Popup.TakeTheDeal";
        public const string AchievementsPopup = "Popup.Achievements";
        public const string PawnShopPopup = "Popup.PawnShop";

        public const string ChachingPopup = "Popup.Chaching";
        public const string DejavuPopup = "Popup.Dejavu";
        public const string WhoopsiePopup = "Popup.Whoopsie";

        public const string WheelOfFortunePopup = "Popup.WheelOfFortune";

        /// <summary>
        /// Reads every public string field through reflection, so adding a constant here also adds
        /// it to the list with no other change. GetFields() with no flags returns public instance
        /// and static fields; const fields are static, so GetValue(null) reads them. The result
        /// follows reflection order, which .NET does not promise to match declaration order.
        /// </summary>
        public static List<string> GetKeys()
        {
            List<string> keys = new List<string>();
            System.Type t = typeof(PopupKeys);
            FieldInfo[] flds = t.GetFields();
            for (int i = 0; i < flds.Length; ++i)
            {
                if (flds[i].FieldType == typeof(string) && flds[i].IsPublic)
                {
                    keys.Add((string)flds[i].GetValue(null));
                }
            }
            return keys;
        }
    }
}
