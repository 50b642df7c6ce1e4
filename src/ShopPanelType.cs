/// <summary>
/// Names shop panels, with None at 0 so an unset value selects no panel.
/// </summary>
public enum ShopPanelType
{
    None = 0,
    Coins = 1,
    BingoCredits = 2,
    Boosters = 3,
    DaubAlert = 4
}
