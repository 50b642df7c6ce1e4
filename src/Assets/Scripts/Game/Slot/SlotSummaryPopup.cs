/*
 * Free-spin summary popup. SetItem fills in the spins won and the coins won, the coins formatted
 * with en-US group separators and no decimals (1234567 shows as 1,234,567). Showing the popup
 * plays the Slot.FreeSpin sound effect.
 */
using System.Globalization;
using Assets.Scripts.UI.Sound;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Slot
{
	public class SlotSummaryPopup : BasePopup
	{
		[SerializeField]
		private Text totalFreeSpinWonText;
		[SerializeField]
		private Text totalCoinsWonText;

		protected override void OnShown()
		{
			base.OnShown();
			string path = SoundManger.Instance.GetPath("Slot.FreeSpin");
			AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0f, false);
		}
        
		public void SetItem(int totalFreeSpins, int totalReward)
		{
			totalFreeSpinWonText.text = totalFreeSpins.ToString();
			totalCoinsWonText.text = totalReward.ToString("N0", CultureInfo.CreateSpecificCulture("en-US"));
		}
	}
}
