/*
 * A popup type that adds nothing to BasePopup's behaviour.
 */
using TalreBex.UI.Canvas;

namespace Assets.Scripts.UI.Popups
{
    public class ConfirmLogoutPopup : BasePopup
    {
    }
}
