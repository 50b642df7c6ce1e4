/*
 * Response holding a list of jackpot winners in addition to the base response fields.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels;
using Slotmachine;

namespace Assets.Scripts.GameCore.Game.ApiModels
{
    public class JackpotWinnerResponseModel : BaseResponseModel
    {
        public List<JackpotWinner> Winners { get; set; }

    }
}
