/*
 * Shows the current win. Positive values count up linearly over one second through the CurrentWin
 * setter, which reformats the text at each step; zero or negative values are set at once.
 */
using Assets.Scripts.UI.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Slot
{
	public class WinWidget : MonoBehaviour
	{
		[SerializeField]
		private Text valueText;

		private int value;

		public void UpdateValue(int newValue)
		{
			if (newValue > 0)
			{
				DOTween.To(() => CurrentWin, (int n) => CurrentWin = n, newValue, 1.0f)
					.SetEase(Ease.Linear);
			}
			else
			{
				CurrentWin = newValue;
			}
		}

		public int CurrentWin
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
				valueText.text = TextFormatUtils.FormatNumber(this.value);
			}
		}
	}
}
