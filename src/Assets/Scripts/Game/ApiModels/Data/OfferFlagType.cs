namespace Assets.Scripts.Game.ApiModels.Data
{
    /// <summary>
    /// Ribbon of an offer, sent as the int OfferItemConfiguration.FlagType; None is 0, the value of
    /// an unset field.
    /// </summary>
    public enum OfferFlagType
    {
        None = 0,
        Rare = 1,
        Unique = 2
    }
}
