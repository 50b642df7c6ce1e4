namespace Assets.Scripts.Game.ApiModels
{
    /// <summary>
    /// Kind of a support request; ContactUsRequestModel sends it as an int.
    /// </summary>
    public enum MessageType
    {
        TextMessage = 0
    }
}
