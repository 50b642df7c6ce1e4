/*
 * Pressing Ok kills the current process at once, with no normal shutdown.
 */
using TalreBex.UI.Canvas;

namespace Assets.Scripts.UI.Popups
{
	public class CloseAppPopup : BasePopup
	{
		public override void OnOkButtonPress()
		{
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
	}
}
