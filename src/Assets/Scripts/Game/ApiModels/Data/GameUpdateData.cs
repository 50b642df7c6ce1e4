namespace Assets.Scripts.Game.ApiModels.Data
{
	/// <summary>
	/// Update notice; IsForce blocks play until the update is installed.
	/// </summary>
	public class GameUpdateData
	{
		public GameUpdateData()
		{

		}

		/// <summary>
		/// URL with APK
		/// </summary>
		public string UpdateUrl
		{
			get; set;
		}

		/// <summary>
		/// Is blocking update (force)
		/// </summary>
		public bool IsForce
		{
			get; set;
		}
	}
}
