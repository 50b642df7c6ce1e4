/*
 * Response with a single boolean answer; it does not derive from BaseResponseModel.
 */
namespace Assets.Scripts.Game.ApiModels
{
	public class IsTokenBoundResponseModel
	{
		public bool IsTokenBound { get; set; }
	}


}
