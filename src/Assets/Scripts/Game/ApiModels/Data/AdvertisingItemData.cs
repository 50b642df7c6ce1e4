/*
 * Ad display settings held as integers: trigger, minimum level, days since install, time between
 * ads and a per-day count.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
	public class AdvertisingItemData
	{
		public AdvertisingItemData()
		{
		}

		public int Trigger
		{
			get; set;
		}

		public int MinimumLevel
		{
			get; set;
		}

		public int DaysSinceInstall
		{
			get; set;
		}

		public int TimeBetweenAds
		{
			get; set;
		}

		public int AdsDayCount
		{
			get; set;
		}

	}
}
