namespace Assets.Scripts.UI.Popups
{
    /// <summary>
    /// States of the settings side panel, as SettingsPopup.GoToState takes them.
    /// </summary>
    public static class HidableState
    {
        /// <summary>
        /// The peek, where only the wood panel strip shows.
        /// </summary>
        public const int Hided = 1;
    }
}
