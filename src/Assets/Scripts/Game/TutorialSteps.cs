namespace Assets.Scripts.Game
{
    /// <summary>
    /// Steps of the first-time guide, kept as PlayerStorage.TutorialStep; 0 is the start, where
    /// the lobby guide shows.
    /// </summary>
    public enum TutorialSteps
    {
        BuyCardsScreenShown = 1
    }
}
