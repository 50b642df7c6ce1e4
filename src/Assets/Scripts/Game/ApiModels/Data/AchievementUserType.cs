/*
 * Per-player progress: Progress is completed tiers plus a fraction of the next, RawCount counts
 * toward that next target, and RewardObtained counts claimed tiers.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class AchievementUserType
    {
        public AchievementUserType()
        {

        }
        public string SubType
        {
            get; set;
        }

        public float Progress
        {
            get; set;
		}

		public string Id
		{
		  get; set;
		}

		public int RawCount
		{
			get; set;
		}

		public int RewardObtained
		{
			get; set;
		}
	}
}
