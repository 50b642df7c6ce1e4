namespace Assets.Scripts.Game.ApiModels.Data
{
    /// <summary>
    /// Places that can show an ad. The int value is AdvertisingItemData.Trigger and the key of the
    /// local show history.
    /// </summary>
    public enum AdvertisementTrigger
    {
        None = 0,
        Login = 1,
        BackToLobby = 2,
        FreeChestButton = 3,
        HourlyBonus = 4,
        CoinShop = 5,
        BingoCreditShop = 6,
        BoosterShop = 7,
        DaubAlertShop = 8
    }
}
