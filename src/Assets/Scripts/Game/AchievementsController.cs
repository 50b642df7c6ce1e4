/*
 * Tracks player progress on tiered achievements by matching configuration records (from one
 * delegate) with per-player progress records (from another) by Id. Progress is a float: its
 * integer part counts completed tiers, and its fraction is RawCount divided by the next tier's
 * target in XValues. RewardObtained counts tiers whose rewards were claimed.
 * ApplyAchievementProgress advances a record and, when a tier completes, resets RawCount, tracks
 * an event, can show a tooltip and refreshes UI indicators; GetAchievementReward and
 * RewardCollected then hand out and record that tier's reward. Missing player records are created
 * on lookup and appended to the list the player delegate returns, so that delegate must return the
 * stored list for them to persist.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using UnityEngine;
using Assets.Scripts.UI.Screens;
using global::TalreBex.UI;
using Assets.Scripts.Game.Slot;
using TeldaRen;
using Canvas = global::TalreBex.UI.Canvas;

namespace Assets.Scripts.Game
{
	/// <summary>
	/// Subtype strings for ApplyAchievementProgress and GetCurrentAchievementGoal, compared exactly
	/// (case-sensitive) with AchievementConfigType.SubType in GetConfigByType.
	/// </summary>
	public static class AchievementKeys
	{
		public static readonly string BingoUseBoosterByAliasXTimes  		= "useBoosterByAliasXTimes";
		public static readonly string BingoWinXBingosWithInstantBooster  	= "winXBingosWithInstantBooster";
		public static readonly string BingoUseXBoostersInOneRound 			= "useXBoostersInOneRound";
		public static readonly string BingoBuyXboosterPackagesWithCoins 	= "buyXboosterPackagesWithCoins";
		public static readonly string BingoBuyXCardsInIslandByAlias 		= "buyXCardsInIslandByAlias";
		public static readonly string BingoDaubXSpots 						= "daubXSpots";
		public static readonly string BingoWinXBingosInIslandByAlias 		= "winXBingosInIslandByAlias";
		public static readonly string BingoWinYplaceBingoXTimes 			= "winXplaceBingoYTimes";
		public static readonly string BingoBuy4cardsInOneRoundXTimes 		= "buy4cardsInOneRoundXTimes";
		public static readonly string BingoWin4BingosInOneRoundXTimes 		= "win4BingosInOneRoundXTimes";
		public static readonly string BingoEarnXBingoCredits 				= "earnXBingoCredits";
		public static readonly string BuyXCardsInAllIslands 				= "buyXCardsInAllIslands";
		public static readonly string WinXBingosInAllIslands				= "winXBingosInAllIslands";
		public static readonly string SlotsSpinXSpinsInSlotByAlias 			= "spinXSpinsInSlotByAlias";
		public static readonly string SlotsSpinXSpinsInAllSlots 			= "spinXSpinsInAllSlots";
		public static readonly string SlotsEarnXCoins 						= "earnXCoins";
		public static readonly string SlotsWinFeatureByAliasXTimes 			= "winFeatureByAliasXTimes";
		public static readonly string ExplorationCompleteCollectionOfIslandByAlias 	= "completeCollectionOfIslandByAlias";
		public static readonly string ExplorationCollectXCollectionsByTypeAlias 	= "collectXCollectionsByTypeAlias";
		public static readonly string ExplorationUnlockSlotByAlias 					= "unlockSlotByAlias";
		public static readonly string ExplorationUnlockBingoIslandByAlias 			= "unlockBingoIslandByAlias";
		public static readonly string ExplorationWinXTreasureChestByTypeAlias 		= "winXTreasureChestByTypeAlias";
	}

	public class AchievementsController
	{
		/// <summary>
		/// Result of GetAchievementReward: rewardItem stays null unless a completed tier is still
		/// unclaimed, step is the current RewardObtained, and isFullyComplete is set once every
		/// configured reward has been claimed.
		/// </summary>
		public class AchievementRewardItem
		{
			public RewardItem rewardItem;
			public int step;
			public bool isFullyComplete;
		}

		/// <summary>
		/// Both delegates are invoked again on every lookup, so each call sees the current player
		/// list and configuration.
		/// </summary>
		private readonly Func<List<AchievementUserType>> playerAchievements;
		private readonly Func<List<AchievementConfigType>> achievementData;

		public AchievementsController(Func<List<AchievementUserType>> playerAchievements, Func<List<AchievementConfigType>> achievementData)
		{
			this.playerAchievements = playerAchievements;
			this.achievementData = achievementData;
		}

		/// <summary>
		/// Returns Progress unchanged, so 2.5 means two tiers are complete and half of the third
		/// target is reached.
		/// </summary>
		public float GetAchievementProgress(string id)
		{
			AchievementUserType userAch = GetUserAchievementDataById(id);
			if (userAch == null)
			{
				Debug.LogError("Achievemnt data id: " + id + " was null so we return 0f.");
				return 0f;
			}

			return userAch.Progress;
		}

		/// <summary>
		/// Unknown or null category strings fall through to the Bingo default.
		/// </summary>
		public AchievementsPopup.Category ParseCategory(string categoryString)
		{
			AchievementsPopup.Category cat = AchievementsPopup.Category.Bingo;

			switch(categoryString)
			{
				case "bingoRound":
					cat = AchievementsPopup.Category.Bingo;
					break;
				case "slots":
					cat = AchievementsPopup.Category.Slot;
					break;
				case "exploration":
					cat = AchievementsPopup.Category.Adventure;
					break;
			}

			return cat;
		}

		/// <summary>
		/// Worked case: XValues [10, 50, 100], Progress 1.4, RawCount 20, RewardObtained 1, amount
		/// 40. The tier is 1 and the target is 50; 60 exceeds 50, so amount becomes 30, RawCount
		/// becomes 50 and Progress becomes 2.0. That completes a tier, so RawCount resets to 0. A
		/// nonzero y selects the config by YValue instead of alias.
		/// </summary>
		public void ApplyAchievementProgress(int amount, string subtype, string alias = null, int y = 0, bool animateTooltip = true)
		{
			AchievementConfigType achievementConfigType = GetConfigByType(subtype, alias, y);

			if (achievementConfigType == null || !achievementConfigType.IsActive)
			{
				return;
			}

			AchievementUserType userAchievement = GetUserAchievementDataById(achievementConfigType.Id);

			if(achievementConfigType == null)
			{
				LLogger.Current.Error("[AchievementController] No achievement type in config!");
				return;
			}

			// Truncation gives the number of completed tiers, which is also the index of the tier
			// now being worked on.
			int rewardStep = (int)userAchievement.Progress;

			// Progress is frozen while a completed tier's reward is unclaimed: with Progress 2.0
			// and RewardObtained 1, further amounts are ignored until RewardCollected runs.
			if(rewardStep > userAchievement.RewardObtained)
				return;

			if(rewardStep >= achievementConfigType.XValues.Count)
				return;//Complete achievement

			// Target counts are per tier, not cumulative, because RawCount restarts at zero after
			// each completed tier.
			int nextTarget = achievementConfigType.XValues[rewardStep];

			// Any excess over the current target is discarded rather than carried into the next
			// tier; RawCount 45 plus 10 against a target of 50 adds only 5.
			if(amount + userAchievement.RawCount > nextTarget)
				amount = nextTarget - userAchievement.RawCount;

			userAchievement.RawCount += amount;

			// Whole tiers plus the fraction of the current one: RawCount 25 of 50 at tier 1 gives
			// 1.5.
			userAchievement.Progress = (float)userAchievement.RawCount  / nextTarget + rewardStep;

			if(userAchievement.Progress > achievementConfigType.XValues.Count)
				userAchievement.Progress = achievementConfigType.XValues.Count;

			string subtypeString = achievementConfigType.SubType;

			if(achievementConfigType.ConditionAlias != null)
				subtypeString += " " + achievementConfigType.ConditionAlias;

			// A positive difference means this call finished the tier that was in progress.
			int newProgressSteps = (int)userAchievement.Progress;
			int newStepsCount = newProgressSteps - rewardStep;

			if(newStepsCount > 0)
			{
				// The next tier counts from zero, and Progress is set to the exact whole number so
				// no float remainder is left.
				userAchievement.RawCount = 0; //Achievemnt has been completed - reset raw progress...
				userAchievement.Progress = newProgressSteps;

				// rewardStep is still the index of the tier that just finished, which the event
				// and the Title lookup below rely on.
				EventTrackingManager.Achievement(achievementConfigType, rewardStep);
				if (animateTooltip)
					AchievementTooltip.Instance.InitAndPlay(new AchievementTooltip.TooltipItem(achievementConfigType.Title[rewardStep],
						GetMedalsColor(ParseCategory(achievementConfigType.MetaType)), achievementConfigType.IsTripple, newProgressSteps));

				UpdateAllAchievementIndicators();
			}

			// Runs on every accepted update, even when no tier was completed.
			GameLogic.Instance.PlayerStorage.NotifyStatsChanged();
		}

		/// <summary>
		/// The settings and achievements popups are always refreshed; among the screens, only the
		/// one currently shown is refreshed, and only if it is one of the four keys below.
		/// </summary>
		public void UpdateAllAchievementIndicators()
		{
			SettingsPopup settingsPopup = Canvas.ScreensContainer.Get<SettingsPopup>("Settings");
			settingsPopup.UpdateAchievementIndicators();

			AchievementsPopup achievementsPopup = Canvas.PopupsContainer.Get<AchievementsPopup>("Popup.Achievements");
			achievementsPopup.RefreshAchievementIndicators();

			string currentScreenKey = Canvas.ScreensContainer.Instance.GetCurrentScreen().Key;

			switch(currentScreenKey)
			{
				case "Screen.Slot":
					SlotScreen slotScreen = Canvas.ScreensContainer.Get<SlotScreen>("Screen.Slot");
					slotScreen.UpdateAchievementIndicators();
					break;
				case "Screen.SlotLobby":
					SlotLobbyScreen slotLobbyScreen = Canvas.ScreensContainer.Get<SlotLobbyScreen>("Screen.SlotLobby");
					slotLobbyScreen.UpdateAchievementIndicators();
					break;
				case "Screen.BuyCard":
					BuyCardScreen buyCardScreen = Canvas.ScreensContainer.Get<BuyCardScreen>("Screen.BuyCard");
					buyCardScreen.UpdateAchievementIndicators();
					break;
				case "Screen.Bingo":
					BingoScreen bingoScreen = Canvas.ScreensContainer.Get<BingoScreen>("Screen.Bingo");
					bingoScreen.UpdateAchievementIndicators();
					break;
			}

		}

		/// <summary>
		/// The goal follows RewardObtained, not Progress, so it stays on a finished but unclaimed
		/// tier's target. Once every reward is claimed it returns the last target: XValues [10, 50,
		/// 100] with RewardObtained 3 gives 100. The lookup uses the alias only, never YValue.
		/// </summary>
		public int GetCurrentAchievementGoal(string subtype, string alias = null)
		{
			AchievementConfigType achievementConfigType = GetConfigByType(subtype, alias);

			if(achievementConfigType == null)
				return 0;

			AchievementUserType userAchievement = GetUserAchievementDataById(achievementConfigType.Id);

			int targetStep = userAchievement.RewardObtained;
			int currentGoal = 0;
			
			if(targetStep < achievementConfigType.XValues.Count)
				currentGoal = achievementConfigType.XValues[targetStep];
			else //Achievement is fully complete so we return maximum goal (last value in XValues)
				currentGoal = achievementConfigType.XValues[achievementConfigType.XValues.Count-1];

			return currentGoal;
		}

		/// <summary>
		/// Once RewardObtained reaches the reward count, the achievement is reported fully
		/// complete. For example, with three rewards, RewardObtained 1 and Progress 2.3, reward
		/// index 1 is returned.
		/// </summary>
		public AchievementRewardItem GetAchievementReward(string id)
		{
			AchievementRewardItem ari = new AchievementRewardItem();

			AchievementUserType ac= GetUserAchievementDataById(id);
			AchievementConfigType acConfig= GetConfigById(id);

			if (ac.RewardObtained >= acConfig.Reward.Count)
			{
				ari.isFullyComplete = true;
				ari.step = ac.RewardObtained;
				return ari;
			}

			// A reward is offered only when more tiers are completed than claimed; otherwise
			// rewardItem stays null.
			if ((int)ac.Progress > ac.RewardObtained)
			{
				ari.rewardItem = acConfig.Reward[ac.RewardObtained];
			}
			ari.step = ac.RewardObtained;

			return ari;
		}

		/// <summary>
		/// Only advances the claimed-tier count, which lets ApplyAchievementProgress resume
		/// counting toward the next tier.
		/// </summary>
		public void RewardCollected(string id)
		{
			AchievementUserType ac= GetUserAchievementDataById(id);
			ac.RewardObtained++;
		}

		/// <summary>
		/// A linear search by Id. If no record exists, a zeroed one is built from the config's
		/// SubType and Id and appended to the player list, so later calls find it. The config is
		/// read first because only the creation path needs it.
		/// </summary>
		public AchievementUserType GetUserAchievementDataById(string id)
		{
			AchievementUserType at = null;

			AchievementConfigType acfg = GetConfigById(id);

			foreach (AchievementUserType achievement in playerAchievements())
			{
				if (id == achievement.Id)
				{
					at = achievement;
					break;
				}
			}

			if (at == null)
			{
				at = new AchievementUserType();
				at.RewardObtained = 0;
				at.SubType = acfg.SubType;
				at.Progress = 0f;
				at.Id = acfg.Id;
				at.RawCount = 0;

				playerAchievements().Add(at);
			}
			return at;
		}

		/// <summary>
		/// Bingo maps to blue, Slot to green and Adventure to red; any other value keeps the blue
		/// default.
		/// </summary>
		public AchievementPopupItemMedalsWidget.MedalColor GetMedalsColor(AchievementsPopup.Category neededCategory)
		{
			AchievementPopupItemMedalsWidget.MedalColor mc = AchievementPopupItemMedalsWidget.MedalColor.Blue;
			switch(neededCategory)
			{
				case AchievementsPopup.Category.Bingo:
					mc = AchievementPopupItemMedalsWidget.MedalColor.Blue;
					break;
				case  AchievementsPopup.Category.Slot:
					mc = AchievementPopupItemMedalsWidget.MedalColor.Green;
					break;
				case  AchievementsPopup.Category.Adventure:
					mc = AchievementPopupItemMedalsWidget.MedalColor.Red;
					break;
			}
			return mc;
		}

		/// <summary>
		/// Returns the first config whose Id matches, or null when none does.
		/// </summary>
		public AchievementConfigType GetConfigById(string id)
		{
			AchievementConfigType result = null;

			foreach (AchievementConfigType act in achievementData())
			{
				if (id == act.Id)
				{
					result = act;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The total number of tiers across active configs of this meta type, with each tier
		/// counted as one step.
		/// </summary>
		public int GetTotalAchievementStepsForType(string metaType)
		{
			int steps = 0;

			foreach(AchievementConfigType achievementConfigType in achievementData())
			{
				if(achievementConfigType.MetaType == metaType && achievementConfigType.IsActive)
					steps += achievementConfigType.XValues.Count;
			}

			return steps;
		}

		/// <summary>
		/// Sums the completed tiers of active configs of this meta type. As a side effect, it
		/// creates a player record for each one that lacks one.
		/// </summary>
		public int GetUserAchievementCountByType(string metaType)
		{
			int steps = 0;

			foreach(AchievementConfigType achievementConfigType in achievementData())
			{
				if(achievementConfigType.MetaType == metaType && achievementConfigType.IsActive)
				{
					AchievementUserType uat = GetUserAchievementDataById(achievementConfigType.Id);
					steps += (int)uat.Progress;
				}
			}

			return steps;
		}

		/// <summary>
		/// Counts completed but unclaimed tiers across active configs: Progress 3.6 with
		/// RewardObtained 1 adds 2. Records with no matching or inactive config are skipped.
		/// </summary>
		public int GetNewAchievementsCount()
		{
			int count = 0;

			foreach (AchievementUserType userType in playerAchievements())
			{
				AchievementConfigType configType = GetConfigById(userType.Id);

				if(configType == null || !configType.IsActive)
					continue;

				int newSteps = (int)userType.Progress - userType.RewardObtained;

				if (newSteps > 0)
				{
					count += newSteps;
				}
			}

			return count;
		}

		/// <summary>
		/// The same count as GetNewAchievementsCount, limited to configs whose MetaType equals the
		/// given category.
		/// </summary>
		public int GetNewAchievementsCountForCategory(string category)
		{
			int count = 0;

			foreach (AchievementUserType userType in playerAchievements())
			{
				AchievementConfigType configType = GetConfigById(userType.Id);

				if(configType == null || !configType.IsActive || category != configType.MetaType)
					continue;

				int newSteps = (int)userType.Progress - userType.RewardObtained;
				
				if (newSteps > 0)
				{
					count += newSteps;
				}
			}

			return count;
		}

		/// <summary>
		/// With a nonzero y, the first config matching SubType and YValue wins and the alias is
		/// ignored. Otherwise, a non-null alias must also equal ConditionAlias, while a null alias
		/// takes the first SubType match. Returns null when nothing matches.
		/// </summary>
		public AchievementConfigType GetConfigByType(string subtype, string alias = null, int y = 0)
		{
			AchievementConfigType result = null;

			if(y != 0)
			{
				foreach (AchievementConfigType achievementData in this.achievementData())
				{
					if (achievementData.SubType == subtype && y == achievementData.YValue)
					{
						result = achievementData;
						break;
					}
				}
			}
			else
			{
				foreach (AchievementConfigType achievementData in this.achievementData())
				{
					if (subtype == achievementData.SubType)
					{
						if (alias != null)
						{
							if (alias == achievementData.ConditionAlias)
							{
								result = achievementData;
								break;
							}
						}
						else
						{
							result = achievementData;
							break;
						}
					}
				}
			}

			return result;
		}
	}
}
