/*
 * Defines three compile-time string constants naming achievement kinds: bingo round, slots and
 * exploration.
 */
namespace Assets.Scripts.Game
{
    public static class AchievementTypes
    {
        public const string BingoRound = "bingoRound";
        public const string Slots = "slots";
        public const string Exploration = "exploration";
    }
}
