/*
 * Plain data holders for the game configuration (lobby entries, bet settings, rigged settings and
 * a version), plus a response model that carries them under GameConfiguration.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels;
using Slotmachine.Loby.Models;

namespace Slotmachine
{
    public class GameConfigurationData
    {
        public int Version { get; set; }

        public List<LobbyConfigItem> Lobby { get; set; }

        public List<BetConfigItem> Bets { get; set; }

        public RiggedSettings RiggedSettings { get; set; }
    }

    public class GetConfigurationResponseModelTest : BaseResponseModel
    {
        public GameConfigurationData GameConfiguration { get; set; }
    }
}
