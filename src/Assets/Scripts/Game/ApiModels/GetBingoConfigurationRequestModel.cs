/*
 * Request fields for fetching a bingo configuration: a string test group id, a version and a bingo
 * alias.
 */
using System;

namespace Assets.Scripts.Game.ApiModels
{
	public class GetBingoConfigurationRequestModel
	{
		public string TestGroupId { get; set; }
		public int Version { get; set; }

		public string BingoAlias { get; set; }
	}

}
