/*
 * Request sending a provider name and a token to be checked.
 */
namespace Assets.Scripts.Game.ApiModels
{
	public class IsTokenBoundRequestModel
	{
		public string Provider {get; set;}
		public string Token {get; set;}
	}
}
