/*
 * Names four shop sections as string constants: bingo credits, coins, boosters and daub alert.
 */
using UnityEngine;
namespace Assets.Scripts.UI.Shop
{
    public static class ShopPanel
    {
        public const string BingoCreditsShop = "shop_bingo_credits";
        public const string CoinsShop = "shop_coins";
        public const string BoostersShop = "shop_boosters";
        public const string DaubAlertShop = "shop_daubalert";
    }
}
