/*
 * Request fields for the game configuration, all integers: test group id, version and population
 * id.
 */
using System;

namespace Assets.Scripts.Game.ApiModels
{
    public class GetConfigurationRequestModel
    {
        public int TestGroupId { get; set; }
        public int Version { get; set; }
        public int PopulationId { get; set; }
    }
}
