namespace Assets.Scripts.UI.Bingo
{
    /// <summary>
    /// This starts at 1, so default(NumberViewState) is 0 and matches no member.
    /// </summary>
    public enum NumberViewState
    {
        Normal = 1,
        Free,
        Coins,
        GoldenBag,
        Instant,
        Daubt,
        BonusXp,
    }
}
