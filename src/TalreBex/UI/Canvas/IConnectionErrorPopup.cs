namespace TalreBex.UI.Canvas
{
    /// <summary>
    /// Marks the popup PopupHelper.ShowConnectionErrorPopup looks up and shows; it has no members.
    /// </summary>
    public interface IConnectionErrorPopup
    {
    }
}
