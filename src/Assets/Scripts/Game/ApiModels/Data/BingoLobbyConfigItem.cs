using System.Collections.Generic;
using TalreBex;
using Newtonsoft.Json;

namespace Assets.Scripts.Game.ApiModels.Data
{
    /// <summary>
    /// Lobby entry for one bingo island.
    /// </summary>
    public class BingoLobbyConfigItem : ILinkData
    {
        public BingoLobbyConfigItem()
        { }

        public string Name
        {
            get; set;
        }

        public string Alias
        {
            get; set;
        }

        /// <summary>
        /// Not serialized; derived from IsComingSoon so coming-soon islands skip loading their
        /// inner data.
        /// </summary>
        [JsonIgnore]
        public bool IsAbleToLoadInnerData
        {
            get
            {
                return !IsComingSoon;
            }
        }

        public double Rating
        {
            get; set;
        }

        public bool IsComingSoon
        {
            get; set;
        }

        /// <summary>
        /// This will be used to detect whether to update configuration ot not because additional data as been added.
        /// </summary>
        public int Version
        {
            get; set;
        }

        /// <summary>
        /// A level from which this bingo is available
        /// </summary>
        public int RequiredLevels
        {
            // Can differ from OriginalRequiredLevels after the FirstTimeRoom trigger.
            get; set;
        }

        /// <summary>
        /// Original RequiredLevels value from config. It won't be affected by the FirstTimeRoom trigger.
        /// </summary>
        public int OriginalRequiredLevels
        {
            get; set;
        }

        public List<string> CollectionsList
        {
            get; set;
        }

        public List<ResourceItemData> Resources
        {
            get;
            set;
        }

        public bool IsFeatured
        {
            get; set;
        }

        public bool HasPromoBuyCardOptions
        {
            get; set;
        }
    }
}
