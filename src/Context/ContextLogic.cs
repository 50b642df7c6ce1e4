/*
 * Static facade that turns configuration and lottery helpers into game rewards. Callers must set
 * GameConfiguration before using it, and IslandConfiguration and BingoIslandManager for island
 * chests, because the reward methods read these static properties directly. Chest rewards are
 * drawn by TreasureChestHelper. Each drawn item passes through the transform built by
 * TranformTreasureChest, which expands quality placeholders into concrete boosters or collections,
 * and the results are copied into BingoTreasureChestRewardItem lists. AppendRewardItemDynamic then
 * folds such typed items into a RewardItem's coin, experience, credit, booster and collection
 * totals, and GetBingoRewardData uses it to gather a whole round's rewards. The lobby checks look
 * up entries by alias in GameConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeldaRen;
using Bingo;
using Context.BoostersByTreasureChest;
using Context.BoostersByPackageLottery;
using Context.Collections;
using Context.TreasureChest;
using Context.RewardByLevel;
using Context.Boosters;
using Context.ImproveWinPositionWithBooster;
using Assets.Scripts.Game;
using TalreBex.Helpers;

namespace Context
{
	public static class ContextLogic
	{
		/// <summary>
		/// Returns null while no BingoRoomsManager is assigned, otherwise the island the manager
		/// last opened.
		/// </summary>
		public static IBingoIsland Island 
		{ 
			get 
			{
				if (BingoIslandManager == null)
				{
					return null;
				}
				return BingoIslandManager.LastOpenedIsland; 
			} 
		}

		/// <summary>
		/// Конфиг текущего Bingo Islands
		/// </summary>
		public static Assets.Scripts.Game.ApiModels.Data.BingoConfigurationData IslandConfiguration {get;set;}
		
		public static Assets.Scripts.Game.ApiModels.Data.OfferItemConfiguration InRoundBoosterOffer{get;set;}

		/// <summary>
		/// Конфиг Game
		/// </summary>
		public static Assets.Scripts.Game.ApiModels.Data.GameConfigurationData GameConfiguration {get;set;}

		public static Assets.Scripts.Game.PlayerStorage Player { get; set; } 

		public static BingoRoomsManager BingoIslandManager { get; set; } 
		public static List<Assets.Scripts.Game.Bingo.Chat.ChatMessagesConfiguration> ChatMassagesConfig{get;set;}

		/// <summary>
		/// Filled on first read from GameConfiguration.BoostersConfig and never reset.
		/// GameConfiguration must therefore be set before the first access, and later config
		/// changes are not seen.
		/// </summary>
		private static List<string> _boosterQualitiesCache;
		public static List<string> BoosterQualities {get{
			return _boosterQualitiesCache ?? (_boosterQualitiesCache = BoostersHelpers.GetBoosterQualities(GameConfiguration.BoostersConfig));
		}}
		#region Rewards facade

		/// <summary>
		/// Механика получения ReWard награды из TreasureChest
		/// </summary>
		/// <param name="treasureChestType"></param>
		/// <param name="additionalValue"></param>
		public static List<BingoTreasureChestRewardItem> GetTreasureChestResult(string treasureChestType, int additionalValue, bool useCollections, bool global, bool isFreeChest = false)
		{
			List<TreasureChestRewardItem> result = null;
			// Paid chests use the global config when global is true, otherwise the island's chest
			// config, falling back to the global one; in that case IslandConfiguration must be
			// non-null. When useCollections is false, the "collections" stage is skipped and the
			// transform drops collection rewards.
			if (!isFreeChest)
			{
				result = TreasureChestHelper.GetRewardForTreasureChestType(
					global ? GameConfiguration.ChestConfig : (IslandConfiguration.ChestConfig ?? GameConfiguration.ChestConfig),
					treasureChestType, additionalValue, 
					TranformTreasureChest(useCollections), 
					useCollections ? null : new List<string>(){"collections"});
			}
			else
			{
				// Free chests always use the global config and are looked up in its
				// FreeChestTypeConfig list.
				result = TreasureChestHelper.GetRewardForTreasureChestType(
					GameConfiguration.ChestConfig,
					treasureChestType, additionalValue, 
					TranformTreasureChest(useCollections), 
					useCollections ? null : new List<string>(){"collections"}, true);
			}
			

			if (result == null)
			{
				return null;
			}
			
			// Copies type and value into the Bingo-side item type. A chest that yields nothing
			// gives an empty list, while a config or lookup failure gives null.
			var ret = new List<BingoTreasureChestRewardItem>();
			for(var i = 0; i < result.Count; i++)
			{
				ret.Add(new BingoTreasureChestRewardItem{
					type = result[i].type,
					value = result[i].value
				});	
			}
			return ret;
		}

		/// <summary>
		/// Builds a chest result from fixed amounts instead of a lottery. Entries with zero or
		/// negative values are skipped, and every other entry passes through the collection-enabled
		/// transform, so quality placeholders are still expanded and equal types are summed. An
		/// empty dictionary gives an empty list.
		/// </summary>
		public static List<BingoTreasureChestRewardItem> GetTreasureChestResult(Dictionary<string, int> fullControllRewards)
		{
			var result = new List<TreasureChestRewardItem>();
			
			foreach (var kvp in fullControllRewards) {
				if (kvp.Value <= 0) continue;
				var newItem = new TreasureChestRewardItem { type = kvp.Key, value = kvp.Value };
				result = RewardItem.AddRewardItem(result, newItem, TranformTreasureChest(true));
			}
			
			if (result == null)
			{
				return null;
			}
			
			var ret = new List<BingoTreasureChestRewardItem>();
			for(var i = 0; i < result.Count; i++)
			{
				ret.Add(new BingoTreasureChestRewardItem{
					type = result[i].type,
					value = result[i].value
				});	
			}
			return ret;
		}

		/// <summary>
		/// Builds the per-item transform used by AddRewardItem: a returned list replaces the item,
		/// while null keeps it unchanged. Booster quality types become reward.value separate
		/// one-unit boosters drawn from BoostersByTreasureChestLottery among the boosters of that
		/// quality. For example, a value of 3 gives three draws, and two draws of the same booster
		/// later merge into one item of value 2. Collection quality types become one-unit
		/// collection items, or an empty list when useCollections is false, which discards the
		/// reward. Any other type returns null.
		/// </summary>
		private static Func<TreasureChestRewardItem, List<TreasureChestRewardItem>> TranformTreasureChest(bool useCollections)
		{
			return new Func<TreasureChestRewardItem, List<TreasureChestRewardItem>>((TreasureChestRewardItem reward) =>
			{
				if (reward == null)
				{
					return null;
				}

				var booterQualities = BoosterQualities;
				var rewardItemType = reward.type;
				if (booterQualities.Contains(rewardItemType))
				{
					var result = new List<TreasureChestRewardItem>();
					for(var i = 0; i < reward.value; i++)
					{
						var boosterName = BoostersByTreasureChestHelper.GetReward(
							GameConfiguration.BoostersByTreasureChestLottery,
							BoostersHelpers.GetBoostersByQuality(GameConfiguration.BoostersConfig, rewardItemType));

						// A draw with no name is logged and dropped, so the result can hold fewer
						// units than reward.value.
						if (string.IsNullOrEmpty(boosterName))
						{
							LLogger.Current.ErrorFormat("[TranformTreasureChest] BoostersByTreasureChestHelper.GetReward returns {0} from {1}", boosterName, rewardItemType);
						}
						else
						{
							result.Add(new TreasureChestRewardItem
							{
								type = boosterName,
								value = 1
							});
						}
					}
					return result;
				}

				// A type counts as a collection quality if it has the suffix or appears in the
				// island's spawn qualities. That list is only read while both an island and its
				// configuration exist.
				var collectionQualities = Island == null || IslandConfiguration == null ? null : Assets.Scripts.Game.CollectionsController.GetBoosterQualities(IslandConfiguration.CollectionsSpawnProbability);
				if (rewardItemType.EndsWith("_quality_collection") || (collectionQualities != null && collectionQualities.Contains(rewardItemType)))
				{
					if (!useCollections)
					{
						return new List<TreasureChestRewardItem>();
					}
					
					var result = new List<TreasureChestRewardItem>();
					for (var i = 0; i < reward.value; i++)
					{
						// With no island config (reachable with a type ending in "_quality_collection")
						// no collection can be drawn, so the unit is logged and lost.
						CollectionsSpawnProbabilityData collection = IslandConfiguration == null ? null : Assets.Scripts.Game.CollectionsController.GetRandomCollection(IslandConfiguration.CollectionsSpawnProbability,
							new List<string>{ rewardItemType });

						if (collection == null)
						{
							LLogger.Current.ErrorFormat("can't transform '{0}' to collection item from {1}", reward.type, rewardItemType);
						}
						else if (string.IsNullOrEmpty(collection.collection_name))
						{
							LLogger.Current.ErrorFormat("[TranformTreasureChest] CollectionsController.GetRandomCollection returns {0} from {1}",
								collection.collection_name, rewardItemType);
						}
						else
						{
							result.Add(new TreasureChestRewardItem
							{
								type = collection.collection_name,
								value = 1
							});
						}
					}
					return result;
				}

				return null;
			});
		}
		/// <summary>
		/// Механика получения ReWard награды по уровню
		/// </summary>
		public static TreasureReward GetTreasureChestResultByLevel(int level)
		{
			var rewardByLevelItem = RewardByLevelHelper.GetLevelReward(GameConfiguration.RewardByLevel, level);
			
			if(rewardByLevelItem == null || rewardByLevelItem.Count == 0)
			{
				LLogger.Current.Debug("[TreasureRewards] Rewards is empty for level " + level);
				return null;
			}
			
			// Only the first reward entry configured for the level is used. Its chest is opened
			// from the global config with no extra value, with the "collections" stage skipped and
			// collection rewards dropped.
			var result = TreasureChestHelper.GetRewardForTreasureChestType(
				GameConfiguration.ChestConfig, 
				rewardByLevelItem[0].treasure_chest_type, 
				0,
				TranformTreasureChest(false), 
				new List<string>{ "collections" });

			if (result == null)
			{
				LLogger.Current.Debug("[TreasureRewards] Rewards for Treasure Chest is empty for level " + level + " (treasure_chest_type: " + rewardByLevelItem[0].treasure_chest_type + ")!");
				return null;
			}
			
			var ret = new List<BingoTreasureChestRewardItem>();
			for(var i = 0; i < result.Count; i++)
			{
				ret.Add(new BingoTreasureChestRewardItem{
					type = result[i].type,
					value = result[i].value
				});	
			}
		
			return new TreasureReward() {Rewards = ret, TreasureChestType = rewardByLevelItem[0].treasure_chest_type};
		}

		/// <summary>
		/// Draws one booster name from the package lottery within the given restriction, using the
		/// global booster config.
		/// </summary>
		public static string GetBoostersByPackageLottery(BoosterRestrictionData boosterRestrictionData)
		{
			return BoostersByPackageLotteryHelper.GetReward(GameConfiguration.BoostersByPackageLottery, boosterRestrictionData, GameConfiguration.BoostersConfig);
		}


		#endregion

		#region RewardAppends
		/// <summary>
		/// Аппенд RewardItem расчитываемых во время игры наград
		/// </summary>
		/// <param name="rewardItems">Сгенерированные рандомным лотерейным алгоритмом  расчётные награды в формате существующем в игре</param>
		/// <returns>RewardItem награда в формате игрового RewardItem</returns>
		public static Assets.Scripts.Game.ApiModels.Data.RewardItem GetRewardItemFromTreasureChest(List<BingoTreasureChestRewardItem> rewardItems)
		{
			// Folds each item into a fresh RewardItem. Items with unresolved quality types or
			// unknown types add nothing.
			var result = new Assets.Scripts.Game.ApiModels.Data.RewardItem();

			foreach(var treasureChestRewardItem in rewardItems)
			{
				AppendRewardItemDynamic(treasureChestRewardItem, result);
			}

			return result;
		}

		public static Assets.Scripts.Game.Models.BingoRewardData GetBingoRewardData(BingoRoundReward reward)
		{
			// Booster, daub and spot rewards are summed into one RewardItem, while each card
			// reward becomes its own PayoutReward that keeps its place. Null list entries are
			// skipped.
			var rewardItem = new Assets.Scripts.Game.Models.BingoRewardData 
			{ 
				Reward = new Assets.Scripts.Game.ApiModels.Data.RewardItem(), 
				PayoutRewards = new List<Assets.Scripts.Game.Models.PayoutReward>() 
			};

			if (reward.BoosterReward != null)
			{
				for (int i = 0; i < reward.BoosterReward.Count; i++)
				{
					BingoBoosterReward boosterReward = reward.BoosterReward[i];

					if (boosterReward == null)
						continue;

					if (boosterReward.Rewards != null)
					{
						for (int j = 0; j < boosterReward.Rewards.Count; j++)
						{
							BingoBoosterRewardItem bingoReward = boosterReward.Rewards[j];
							AppendRewardItemDynamic(bingoReward, rewardItem.Reward);
						}
					}
				}
			}

			if (reward.DaubsReward != null)
			{
				for (int i = 0; i < reward.DaubsReward.Count; i++)
				{
					BingoDaubReward daubReward = reward.DaubsReward[i];

					if (daubReward == null)
						continue;

					if (daubReward.DaubRewards != null)
					{
						for (int j = 0; j < daubReward.DaubRewards.Count; j++)
						{
							BingoDaubRewardItem daubRewardItem = daubReward.DaubRewards[j];
							AppendRewardItemDynamic(daubRewardItem, rewardItem.Reward);
						}
					}

					if (daubReward.SpotsReward != null)
					{
						for (int j = 0; j < daubReward.SpotsReward.Count; j++)
						{
							BingoSpotRewardItem spotRewardItem = daubReward.SpotsReward[j];
							AppendRewardItemDynamic(spotRewardItem, rewardItem.Reward);
						}
					}
				}
			}

			if (reward.CardsReward != null)
			{
				for (int i = 0; i < reward.CardsReward.Count; i++)
				{
					BingoRoundCardReward roundReward = reward.CardsReward[i];

					if (roundReward == null)
						continue;

					Assets.Scripts.Game.Models.PayoutReward payoutReward = new Assets.Scripts.Game.Models.PayoutReward()
					{
						Place = roundReward.Place,
						TreasureChests = new List<TreasureReward>()
					};

					if (roundReward.CardPayoutRewards != null)
					{

						for (int j = 0; j < roundReward.CardPayoutRewards.Count; j++)
						{
							// CardPayoutRewards and TreasureChestRewardItems are read in parallel
							// by index, so the latter must have at least as many entries. Each
							// chest type is paired with items already drawn, not drawn here.
							List<BingoTreasureChestRewardItem> rewardItems = roundReward.TreasureChestRewardItems[j];

							TreasureReward treasureReward = new TreasureReward();
							treasureReward.TreasureChestType = roundReward.CardPayoutRewards[j].treasure_chest_type;
							treasureReward.Rewards = rewardItems;
							payoutReward.TreasureChests.Add(treasureReward);
						}
					}

					rewardItem.PayoutRewards.Add(payoutReward);
				}
			}

			return rewardItem;
		}

		/// <summary>
		/// Adds the value to the total that matches the item type, mutating rewardItem in place.
		/// Types that match none of the checks are ignored without a log.
		/// </summary>
		public static void AppendRewardItemDynamic(IRewardItemDynamic rewardItemDynamic, Assets.Scripts.Game.ApiModels.Data.RewardItem rewardItem)
		{
			if (rewardItemDynamic.type == null)
			{
				LLogger.Current.ErrorFormat("In AppendRewardItemDynamic append type {0}", rewardItemDynamic.type);
				return;
			}
			// Quality placeholders are meant to be expanded by the chest transform before reaching
			// here, so they are logged and dropped.
			if (rewardItemDynamic.type.EndsWith("_quality_collection"))
			{
				LLogger.Current.ErrorFormat("In AppendRewardItemDynamic append type {0}", rewardItemDynamic.type);
				return;
			}
			// This check has to stay ahead of the "_booster" suffix test below. These types also
			// end in "_booster" and would otherwise be counted as a booster named after the
			// quality.
			if (rewardItemDynamic.type.EndsWith("_quality_booster"))
			{
				LLogger.Current.ErrorFormat("In AppendRewardItemDynamic append type {0}", rewardItemDynamic.type);
				return;
			}

			if(rewardItemDynamic.type == "coins")
			{
				rewardItem.Coins += rewardItemDynamic.value;
				return;
			}
			if(rewardItemDynamic.type == "xp")
			{
				rewardItem.Experience += rewardItemDynamic.value;
				return;
			}
			if(rewardItemDynamic.type == "bingo_credits")
			{
				rewardItem.BingoCredits += rewardItemDynamic.value;
				return;
			}
			// The booster map is created on first use. For example, adding one booster of value 1
			// twice leaves 2 under its name.
			if(rewardItemDynamic.type.EndsWith("_booster"))
			{
				if(rewardItem.Boosters == null)
				{
					rewardItem.Boosters = new Dictionary<string, int>();
				}
				
				if(!rewardItem.Boosters.ContainsKey(rewardItemDynamic.type))
				{
					rewardItem.Boosters.Add(rewardItemDynamic.type, 0);
				}

				rewardItem.Boosters[rewardItemDynamic.type] += rewardItemDynamic.value;

				return;
			}
			// Only types with the "collection_" prefix are recorded. An existing entry with the
			// same Id is increased, otherwise a new one starting at zero is appended. The loop
			// does not stop at a match, so with duplicate Ids the last one is used.
			if(rewardItemDynamic.type.StartsWith("collection_"))
			{
				if(rewardItem.Collections == null)
				{
					rewardItem.Collections = new List<Assets.Scripts.Game.ApiModels.Data.CollectionUserType>();
				}

				Assets.Scripts.Game.ApiModels.Data.CollectionUserType collection = null;
				foreach(Assets.Scripts.Game.ApiModels.Data.CollectionUserType t in rewardItem.Collections)
				{
					if(t.Id == rewardItemDynamic.type)
					{
						collection = t;
					}
				}

				if(collection == null)
				{
					collection = new Assets.Scripts.Game.ApiModels.Data.CollectionUserType
					{
						Id = rewardItemDynamic.type,
						Count = 0
					};
					rewardItem.Collections.Add(collection);
				}

				collection.Count += rewardItemDynamic.value;
				return;
			}
		}


		#endregion

		#region Slots and Bingo Events
		
		/// <summary>
		/// Получает определенный отвор лобби бинго в сезоне
		/// </summary>
		/// <param name="alais"></param>
		public static bool IsFeaturedBingo(string alais)
		{
			// True only when an entry with this alias exists, is flagged featured, and the
			// player's level from GameLogic.Instance.PlayerStorage reaches RequiredLevels.
			var lobbyInfo = ListHelper.FindElement(GameConfiguration.BingoLobby, el => el.Alias == alais);
			if(lobbyInfo != null && lobbyInfo.IsFeatured && Assets.Scripts.GameLogic.Instance.PlayerStorage.Level >= lobbyInfo.RequiredLevels)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Получает определенный отвор лобби слотов в сезоне
		/// </summary>
		/// <param name="alais"></param>
		public static bool IsFeaturedSlot(string alais)
		{
			// Same rule as IsFeaturedBingo, applied to the slot machine lobby list.
			var lobbyInfo = ListHelper.FindElement(GameConfiguration.SlotmachineLobby, el => el.Alias == alais);
			if(lobbyInfo != null && lobbyInfo.IsFeatured && Assets.Scripts.GameLogic.Instance.PlayerStorage.Level >= lobbyInfo.RequiredLevels)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Получает определенный отвор карточек на распродаже
		/// </summary>
		/// <param name="alais"></param>
		public static bool IsCardsOnSale(string alais)
		{
			// Needs both the lobby entry's promo card option and an available card sale from the
			// promotions controller. The player's level is not checked here.
			var lobbyInfo = ListHelper.FindElement(GameConfiguration.BingoLobby, el => el.Alias == alais);
			if(lobbyInfo != null && lobbyInfo.HasPromoBuyCardOptions && Assets.Scripts.GameLogic.Instance.PromotionsController.CardsOnSaleAvailable())
			{
				return true;
			}
			return false;
		}
		#endregion
	}
}
