/*
 * Builds the hourly bonus reward as a "wooden" TreasureReward whose contents come from
 * ContextLogic.GetTreasureChestResult. The player's level is looked up in the configured
 * AdditionalValueByLevel table, and the resulting value is passed into that call. GetReward and
 * GetAdReward differ only in the last flag they pass.
 */
using Bingo;
using Context.AdditionalValueByLevel;
namespace Assets.Scripts.UI.Lobby
{
	public class HourlyBonusRewardHelper
	{
		private static HourlyBonusRewardHelper _instance;

		public HourlyBonusRewardHelper()
		{

		}

		public static HourlyBonusRewardHelper Instance
		{
			// The shared instance is created on the first read of this property.
			get { return _instance ?? (_instance = new HourlyBonusRewardHelper()); }
		}

        public TreasureReward GetReward()
		{
			var rewardItem = new TreasureReward { TreasureChestType = "wooden" };
		    var playerLevel = GameLogic.Instance.PlayerStorage.Level;
            var additionalValueByLevel =
		        AdditionalValueByLevelHelper.GetAdditionalValue(Context.ContextLogic.GameConfiguration.AdditionalValueByLevel, playerLevel);
			var treasureChestResult = Context.ContextLogic.GetTreasureChestResult("wooden",additionalValueByLevel, false, true, false);
			rewardItem.Rewards = treasureChestResult;
			return rewardItem;
		}

        public TreasureReward GetAdReward()
		{
			var rewardItem = new TreasureReward { TreasureChestType = "wooden" };
            var playerLevel = GameLogic.Instance.PlayerStorage.Level;
            var additionalValueByLevel =
		        AdditionalValueByLevelHelper.GetAdditionalValue(Context.ContextLogic.GameConfiguration.AdditionalValueByLevel, playerLevel);
            // The only difference from GetReward is the last argument, true instead of false.
            var treasureChestResult = Context.ContextLogic.GetTreasureChestResult("wooden", additionalValueByLevel, false, true, true);
			rewardItem.Rewards = treasureChestResult;
			return rewardItem;
		}
	}
}
