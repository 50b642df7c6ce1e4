namespace Slotmachine.UI
{
    /// <summary>
    /// State of control button on UI.
    /// </summary>
    public enum SpinButtonState
    {
        /// <summary>
        /// None is declared first, so it is the default value (0).
        /// </summary>
        None,
        Spin,
        Stop,
        Auto
    }
}
