/*
 * Defines string keys for the special spots a bingo card cell can carry: extra coins, golden bag,
 * extra experience and instant.
 */
namespace Assets.Scripts.Game.Bingo
{
    public static class CardCellSpotKeys
    {
        public const string ExtraCoins = "coins_spot";
        public const string GoldenBag = "golden_bag_spot";
        public const string ExtraExp = "xp_spot";
        public const string Instant = "instant_spot";
    }
}
