/*
 * Holds the API base URL and derives the log endpoint from it.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
	public class GameConfigData
	{
		public GameConfigData()
		{

		}

		public string ApiUrl
		{
			get;
			set;
		}

		public string LogUrl
		{
			// Built on every read, so it follows later ApiUrl changes; an ApiUrl of x gives
			// x/logs_api/set.
			get
			{
				return $"{ApiUrl}/logs_api/set";
			}
		}
	}
}
