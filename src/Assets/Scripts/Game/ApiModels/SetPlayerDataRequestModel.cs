/*
 * Request body wrapping one PlayerData object to be sent.
 */
using Assets.Scripts.Game.ApiModels.Data;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Game.ApiModels
{
    public class SetPlayerDataRequestModel
    {
        public PlayerData Player { get; set; }
    }
}
