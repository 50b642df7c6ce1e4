/*
 * Confirming this popup runs the base OK handling and then restarts the game.
 */
using TalreBex.UI.Canvas;

namespace Assets.Scripts.UI.Popups
{
    public class ConnectionErrorPopup : BasePopup, IConnectionErrorPopup
    {
        public override void OnOkButtonPress()
        {
            base.OnOkButtonPress();
            GameLogic.Restart();
        }
    }
}
