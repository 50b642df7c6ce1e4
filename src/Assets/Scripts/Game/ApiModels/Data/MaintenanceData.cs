/*
 * Maintenance notice with a description and integer UTC start and end times.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
	public class MaintenanceData
	{
		public MaintenanceData()
		{

		}

		public string Description
		{
			get; set;
		}

		public int StartDateTimeUtc
		{
			get; set;
		}

		public int EndDateTimeUtc
		{
			get; set;
		}
	}
}
