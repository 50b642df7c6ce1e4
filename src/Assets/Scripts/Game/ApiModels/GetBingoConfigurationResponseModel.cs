/*
 * Response carrying one bingo configuration in addition to the base response fields.
 */
using Assets.Scripts.Game.ApiModels;
using Assets.Scripts.Game.ApiModels.Data;

namespace Assets.Scripts.Game.ApiModels
{
	public class GetBingoConfigurationResponseModel : BaseResponseModel
	{
		public BingoConfigurationData Bingo { get; set; }
	}
}
