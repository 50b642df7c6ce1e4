/*
 * Describes chest configuration and draws a chest's rewards from it. A chest is found by
 * chest_type, in ChestTypeConfig or in FreeChestTypeConfig for free chests, or by quality.
 * GetRewardForTreasureOption then draws a value budget between chest_value_from and
 * chest_value_to, adds additionalValue, and walks the chest's reward stage keys in order. For each
 * stage it chooses one step option whose cost fits the remaining budget, deducts that cost, and
 * turns each of the option's rewards into a random amount. Items are merged by type through
 * RewardItem.AddRewardItem using the caller's transform.
 */
using System;
using System.Collections.Generic;
using TeldaRen;
using TalreBex.Helpers;

namespace Context.TreasureChest
{
	/// <summary>
	/// ChestTypes is keyed by chest_type and then by stage key. When it has an entry, that entry
	/// wins over the shared ChestRewardsLottery entry for the same stage key.
	/// </summary>
	public class ChestConfigData
	{
		public ChestConfigData()
		{
		}

		public List<ChestTypeConfigData> ChestTypeConfig
		{
			get;
			set;
		}

		public List<ChestTypeConfigData> FreeChestTypeConfig
		{
			get;
			set;
		}
			
		public Dictionary<string, List<TreasureChestRewardStepData>> ChestRewardsLottery
		{
			get;
			set;
		}

		public Dictionary<string, Dictionary<string, List<TreasureChestRewardStepData>>> ChestTypes
		{
			get;
			set;
		}
	}

	/// <summary>
	/// chest_value_from and chest_value_to bound the random budget, and reward lists stage keys,
	/// which are processed in list order.
	/// </summary>
	public class ChestTypeConfigData
	{
		public ChestTypeConfigData()
		{
		}

		public string chest_type
		{
			get;
			set;
		}

		public string quality
		{
			get;
			set;
		}
			
		public int chest_value_from
		{
			get;
			set;
		}

		public int chest_value_to
		{
			get;
			set;
		}

		public List<string> reward
		{
			get;
			set;
		}
	}



	/// <summary>
	/// value is both the cost deducted from the budget and the limit an option must fit under to be
	/// chosen. probability is passed to the random picker alongside it.
	/// </summary>
	public class TreasureChestRewardStepData
	{
		public TreasureChestRewardStepData()
		{
		}

		public int value
		{
			get;
			set;
		}

		public double probability
		{
			get;
			set;
		}

		public List<RewardData> reward
		{
			get;
			set;
		}
	}

	/// <summary>
	/// value_from and value_to bound the random amount drawn for this reward type; a drawn amount
	/// of zero adds nothing.
	/// </summary>
	public class RewardData
	{
		public RewardData()
		{
		}

		public string type
		{
			get;
			set;
		}

		public int value_from
		{
			get;
			set;
		}

		public int value_to
		{
			get;
			set;
		}
	}

	public class TreasureChestRewardItem : RewardItem
	{
		public TreasureChestRewardItem () : base()
		{
		}	
	}

	public static class TreasureChestHelper
	{
		/// <summary>
		/// ChestTypeConfig must be non-null even for a free chest, because it is checked before the
		/// free list is chosen.
		/// </summary>
		public static List<TreasureChestRewardItem> GetRewardForTreasureChestType(ChestConfigData config, string treasureChestType, int additionalValue, 
			Func<TreasureChestRewardItem, List<TreasureChestRewardItem>> tranformFunc = null, List<string> skipStages = null, bool isFreeChest = false)
		{
			if(config == null)
			{
				LLogger.Current.Error("[TreasureChestHelper] ChestConfigData == null");
				return null;
			}
			if(config.ChestTypeConfig == null)
			{
				LLogger.Current.Error("[TreasureChestHelper] ChestConfigData.ChestTypeConfig == null");
				return null;
			}
			ChestTypeConfigData treasureChest = null;
			if (!isFreeChest)
			{
				treasureChest = ListHelper.FindElement(
					config.ChestTypeConfig,
					a => a.chest_type == treasureChestType);
			}
			else
			{
				if(config.FreeChestTypeConfig == null)
				{
					LLogger.Current.Error("[TreasureChestHelper] ChestConfigData.FreeChestTypeConfig == null");
					return null;
				}
				
				treasureChest = ListHelper.FindElement(
					config.FreeChestTypeConfig,
					a => a.chest_type == treasureChestType);
			}



			if(treasureChest == null)
			{
				LLogger.Current.Error("[TreasureChestHelper] In ChestConfigData.ChestTypeConfig not found chest_type {0}", treasureChestType);
				return null;
			}

			return GetRewardForTreasureOption(config, treasureChest, additionalValue, tranformFunc, skipStages);
		}

		/// <summary>
		/// Works like the type lookup but matches the quality field, always in ChestTypeConfig,
		/// with no free-chest variant.
		/// </summary>
		public static List<TreasureChestRewardItem> GetRewardForTreasureChestQuality(ChestConfigData config, string treasureChestQuality, int additionalValue,
			Func<TreasureChestRewardItem, List<TreasureChestRewardItem>> tranformFunc = null, List<string> skipStages = null)
		{
			if(config == null)
			{
				LLogger.Current.Error("[TreasureChestHelper] ChestConfigData == null");
				return null;
			}
			if(config.ChestTypeConfig == null)
			{
				LLogger.Current.Error("[TreasureChestHelper] ChestConfigData.ChestTypeConfig == null");
				return null;
			}

			var treasureChest = ListHelper.FindElement(
				config.ChestTypeConfig,
				a => a.quality == treasureChestQuality);

			if(treasureChest == null)
			{
				LLogger.Current.Error("[TreasureChestHelper] In ChestConfigData.ChestTypeConfig not found quality {0}", treasureChestQuality);
				return null;
			}

			return GetRewardForTreasureOption(config, treasureChest, additionalValue, tranformFunc, skipStages);
		}

		private static List<TreasureChestRewardItem> GetRewardForTreasureOption(ChestConfigData config, ChestTypeConfigData treasureChestOption, int additionalValue,
			Func<TreasureChestRewardItem, List<TreasureChestRewardItem>> tranformFunc, List<string> skipStages = null)
		{


			var selectedTreasureChestOption = treasureChestOption;
			// The budget is drawn before the reward list is validated. A negative additionalValue
			// can push it below the cheapest option, leaving those stages empty.
			var selectedValue = Randoms.RandomRange(selectedTreasureChestOption.chest_value_from, selectedTreasureChestOption.chest_value_to);

			selectedValue += additionalValue;

			if(selectedTreasureChestOption.reward == null)
			{
				LLogger.Current.Error("[TreasureChestHelper] ChestTypeConfigData.reward == null");
				return null;
			}
			if(selectedTreasureChestOption.reward.Count <= 0)
			{
				LLogger.Current.Error("[TreasureChestHelper] ChestTypeConfigData.reward.Count <= 0");
				return null;
			}

			List<TreasureChestRewardItem> treasureChestRewardItems = new List<TreasureChestRewardItem>();

			for(var i = 0; i < selectedTreasureChestOption.reward.Count; i++)
			{
				string rewardStepKey = selectedTreasureChestOption.reward[i];
				if(string.IsNullOrEmpty(rewardStepKey))
				{
					LLogger.Current.ErrorFormat("[TreasureChestHelper] ChestTypeConfigData.reward[{0}] IsNullOrEmpty", i);
					continue;
				}

				// Skipped stages cost nothing, so their budget remains for later stages.
				if(skipStages != null && skipStages.Contains(rewardStepKey))
				{
					continue;
				}

				List<TreasureChestRewardStepData> rewardStepOptions = null;
				if(config.ChestTypes != null && config.ChestTypes.ContainsKey(selectedTreasureChestOption.chest_type))
				{
					var stepOptions = config.ChestTypes[selectedTreasureChestOption.chest_type];
					if(stepOptions != null && stepOptions.ContainsKey(rewardStepKey))
					{
						rewardStepOptions = stepOptions[rewardStepKey];
					}
				} 

				List<TreasureChestRewardStepData> lotteryRewardStepOptions = null;
				if(config.ChestRewardsLottery !=null && config.ChestRewardsLottery.ContainsKey(rewardStepKey))
				{
					lotteryRewardStepOptions = config.ChestRewardsLottery[rewardStepKey];
				}

				// A chest-specific entry is preferred, and a stage with neither entry is logged
				// and skipped.
				var rewardOptions = rewardStepOptions ?? lotteryRewardStepOptions;

				if(rewardOptions == null)
				{
					LLogger.Current.ErrorFormat("[TreasureChestHelper] ChestConfigData DONT setting for rewardStepKey ChestTypeConfigData.reward[{0}] ({1})", i, rewardStepKey);
					continue;
				}

				// Copied so the predicate sees the budget at this stage. Only options costing no
				// more than the remaining budget can be picked. For example, with a budget of 10
				// and a first stage picking cost 6, the next stage may only pick options costing 4
				// or less. If no option fits, the stage is skipped.
				var value = selectedValue;
				var capableOptions = Randoms.GetRandomOption(
					rewardOptions, 
					(o) =>
					{
						return o.value <= value;
					}, 
					(o) =>
					{
						return o.probability;
					}
				);

				if(capableOptions == null)
				{
					continue;
				}

				// The cost is deducted before the option's rewards are checked, so an option with
				// a null or empty reward list still uses up budget.
				selectedValue -= capableOptions.value;

				if(capableOptions.reward == null)
				{
					LLogger.Current.ErrorFormat("[TreasureChestHelper] in ChestConfigData.ChestRewardsLotter[{0}] capable option reward == null", rewardStepKey);
					continue;
				}
				if(capableOptions.reward.Count == 0)
				{
					LLogger.Current.ErrorFormat("[TreasureChestHelper] in ChestConfigData.ChestRewardsLotter[{0}] capable option reward.Count == 0", rewardStepKey);
					continue;
				}

				for(var j = 0; j <  capableOptions.reward.Count; j++)
				{
					var rewardOption = capableOptions.reward[j];
					if(rewardOption == null)
					{
						LLogger.Current.ErrorFormat("[TreasureChestHelper] in ChestConfigData.ChestRewardsLotter[{0}] capable option reward[{1}] == null", rewardStepKey, j);
						continue;
					}
					if(string.IsNullOrEmpty(rewardOption.type))
					{
						LLogger.Current.ErrorFormat("[TreasureChestHelper] in ChestConfigData.ChestRewardsLotter[{0}] capable option reward[{1}].type IsNullOrEmpty", rewardStepKey, j);
						continue;
					}

					// Amounts go through AddRewardItem, so the transform may expand or drop them
					// and equal types are summed.
					var rewardValue = Randoms.RandomRange(rewardOption.value_from, rewardOption.value_to);
					if(rewardValue == 0)
					{	
						continue;
					}

					TreasureChestRewardItem rewardItem = new TreasureChestRewardItem
					{
						type = rewardOption.type,
						value = rewardValue
					};

					treasureChestRewardItems = RewardItem.AddRewardItem(treasureChestRewardItems, rewardItem, tranformFunc);
				}	
			}

			// An empty list means no stage produced anything; null is returned only for the config
			// or lookup failures above.
			return treasureChestRewardItems;
		}
	}
}
