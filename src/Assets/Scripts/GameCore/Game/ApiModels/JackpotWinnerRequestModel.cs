/*
 * Empty request body for the jackpot winners call.
 */
namespace Assets.Scripts.GameCore.Game.ApiModels
{
    public class JackpotWinnerRequestModel
    {

    }
}
