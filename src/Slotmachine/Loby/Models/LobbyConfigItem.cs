/*
 * Lobby entry for one slot machine, serialized with Newtonsoft.Json. It holds identity and
 * resources, display flags and the level requirement. Its MinBet and MaxBet are turned into an
 * index window by BetsControllercs. Its jackpot settings are used by JackpotController only when
 * IsJackpot is set and Jackpot is non-null.
 */
namespace Slotmachine.Loby.Models
{
    using Jackpots;
    using TalreBex;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class LobbyConfigItem : ILinkData
    {
        public string Alias { get; set; }

        public int Version { get; set; }

        public List<ResourceItemData> Resources { get; set; }

        public string Name { get; set; }

        public double Rating { get; set; }

        public int IsComingSoon { get; set; }

        /// <summary>
        /// Derived, so it is excluded from JSON; true when IsComingSoon is zero or negative.
        /// </summary>
        [JsonIgnore]
        public bool IsAbleToLoadInnerData
        {
            get
            {
                return this.IsComingSoon < 1;
            }
        }

        public bool IsNew { get; set; }

        public bool IsHot { get; set; }

        public bool IsFeatured { get; set; }

        public bool IsVip { get; set; }

        public bool IsJackpot { get; set; }

        public int RequiredLevels { get; set; }

        public int OriginalRequiredLevels { get; set; }

        public int MinBet { get; set; }
        public int MaxBet { get; set; }

        public JackpotData Jackpot { get; set; }
    }
}
