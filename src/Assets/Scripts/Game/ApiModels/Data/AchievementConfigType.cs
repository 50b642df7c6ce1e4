/*
 * Configuration record for one tiered achievement, matched to player progress records by Id and
 * looked up by SubType with ConditionAlias or YValue.
 */
using System.Collections.Generic;
using TalreBex;

namespace Assets.Scripts.Game.ApiModels.Data
{
    public class AchievementConfigType
    {
        public AchievementConfigType()
        {

        }

        public string Id
        {
            get; set;
        }

        public string MetaType
        {
            get; set;
        }

        public string SubType
        {
            get; set;
        }

		public bool IsTripple
		{
			get; set;
		}

		public bool IsActive
		{
			get; set;
		}

        /// <summary>
        /// One target per tier. AchievementsController uses Count as the number of tiers and caps
        /// Progress at it.
        /// </summary>
        public List<int> XValues
        {
            get; set;
        }

		public int YValue
		{
			get;set;
		}

        public string ConditionAlias
        {
            get; set;
        }

		//Used for ordering achievements
		public int Position
		{
			get; set;
		}

		public List<string> Description
		{
			get;set;
		}

		/// <summary>
		/// Indexed by the tier just completed, to label the tooltip.
		/// </summary>
		public List<string> Title
		{
			get;set;
		}

        /// <summary>
        /// Indexed by the player's RewardObtained; its Count decides when the achievement counts as
        /// fully complete.
        /// </summary>
        public List<RewardItem> Reward
        {
            get;
            set;
        }

        public List<ResourceItemData> Resources
        {
            get;
            set;
        }
    }
}
