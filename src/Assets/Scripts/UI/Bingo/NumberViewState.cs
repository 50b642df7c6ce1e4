namespace Assets.Scripts.UI.Bingo
{
    /// <summary>
    /// None is 0, the default, for a view not drawn yet; the drawn states start at 1.
    /// </summary>
    public enum NumberViewState
    {
        None = 0,
        Normal = 1,
        Free,
        Coins,
        GoldenBag,
        Instant,
        Daubt,
        BonusXp,
    }
}
