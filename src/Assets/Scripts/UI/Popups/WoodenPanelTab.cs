/*
 * Names two panel tabs with explicit, spaced values of 10 and 20.
 */
namespace Assets.Scripts.UI.Popups
{
    public enum WoodenPanelTab
    {
        Boosters = 10,
        Collections = 20
    }
}
