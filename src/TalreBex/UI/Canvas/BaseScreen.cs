/*
 * Full-screen BaseUI that toggles its GameObject, blocks input while animating and moves itself on
 * top when shown.
 */
using UnityEngine;

namespace TalreBex.UI.Canvas
{
	public class BaseScreen : BaseUI
	{
		public BaseScreen()
		{
			IsGameObjectSetActiveState = true;
			IsBlockWhileAnimated = true;
		}
		
		protected override void OnShowing()
		{
			base.OnShowing();
			transform.SetAsLastSibling();
		}
	}
}
