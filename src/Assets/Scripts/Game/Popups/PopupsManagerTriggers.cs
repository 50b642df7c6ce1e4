/*
 * Names trigger kinds as static strings that are compared with TriggerItem.TriggerName when popups
 * are filtered and checked.
 */
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;


namespace Assets.Scripts.Game.Popups {
    /// <summary>
    /// bingoCreditsBelowX and coinsBelowX have no field here; the popup code compares those names
    /// as literals.
    /// </summary>
    public class PopupsManagerTriggers {
        public static string Login = "login";
        public static string BackToLobby = "backToLobby";
        public static string BoostersBelowX = "boostersBelowX";
        public static string PurchaseSucceed = "purchaseSucceed";
        public static string ReachLevelX = "reachLevelX";
        public static string CollectionCompleted = "collectionCompleted";
        public static string BingoCreditLessPreviousPurchase = "bingoCreditLessPreviousPurchase";
        public static string SlotCoinsBelowX= "slotCoinsBelowX";
    }
}
