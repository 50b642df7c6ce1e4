/*
 * Shows the daub alert's remaining time every frame and hides its own object once no seconds
 * remain.
 */
using TalreBex;
using TalreBex.Helpers;
using TalreBex.UI;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class DaubAlertTimer : MonoBehaviour
	{
		[SerializeField]
		private ImageText2 timerText;

		public void UpdateTimer()
		{
			timerText.SetText(TimeHelper.TimeLeftToString(GameLogic.Instance.PlayerStorage.SecondsLeftDaubAlert()));
		}

		public void Update()
		{
			if (GameLogic.Instance.PlayerStorage.SecondsLeftDaubAlert() == 0)
			{
				this.gameObject.SetActive(false);
			}
			
			// False only on the frame the countdown reached zero.
			if(this.gameObject.activeSelf)
			{
				UpdateTimer();
			}
		}
	}
}
