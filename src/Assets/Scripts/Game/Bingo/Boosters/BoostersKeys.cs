/*
 * Lists the string keys of the eight booster types in a fixed order.
 */
namespace Assets.Scripts.Game.Bingo.Boosters
{
    public static class BoostersKeys
    {
        public static string[] Keys = new[]
        {
            "free_spot_booster",
            "golden_bag_booster",
            "extra_coins_booster",
            "double_free_spot_booster",
            "double_xp_booster",
            "instant_booster",
            "collection_booster",
            "anti_cooldown_booster"
        };
    }
}
