/*
 * Reward payload made of coins, bingo credits, boosters, experience, collections, daub-alert
 * values, a tutorial step, per-quality collection rewards, specific boosters and booster
 * restrictions. SpecificBooster pairs a booster id with a quantity for rewards that name exact
 * boosters. Rewards are read from configuration lists by index, so Copy is the way to get an
 * instance that can be changed independently.
 */
using System.Collections.Generic;
using Context.BoostersByPackageLottery;

namespace Assets.Scripts.Game.ApiModels.Data
{
	public class SpecificBooster
	{
		public SpecificBooster()
		{ }

		public string Id
		{
			get;
			set;
		}

		public int Quantity
		{
			get;
			set;
		}
	}

	public class RewardItem
	{
		public RewardItem()
		{
		}

		public int Coins
		{
			get; set;
		}

		public int BingoCredits
		{
			get; set;
		}

		public Dictionary<string, int> Boosters
		{
			get; set;
		}

		public int Experience
		{
			get; set;
		}

		public List<CollectionUserType> Collections
		{
			get; set;
		}

		public int DaubAlertOnRounds
		{
			get; set;
		}
		
		public int TutorialStep
		{
			get; set;
		}

		public int DaubAlertHours
		{
			get; set;
		}

		public int RewardCommonQualityCollection
		{
			get; set;
		}

		public int RewardRareQualityCollection
		{
			get; set;
		}

		public int RewardUniqueQualityCollection
		{
			get; set;
		}

		public List<SpecificBooster> SpecificBoosters
		{
			get;set;
		}

		public List<BoosterRestrictionData> BoostersRestriction
		{
			get; set;
		}

		/// <summary>
		/// A shallow copy: number fields are duplicated, but the Boosters dictionary and the
		/// Collections, BoostersRestriction and SpecificBoosters lists are shared by reference.
		/// Adding to or removing from them in the copy changes the original too.
		/// </summary>
		public RewardItem Copy()
		{
			return new RewardItem{Coins=this.Coins, BingoCredits=this.BingoCredits,
				Boosters=this.Boosters, Collections=this.Collections,
				Experience=this.Experience, BoostersRestriction=this.BoostersRestriction,
				DaubAlertOnRounds=this.DaubAlertOnRounds, DaubAlertHours=this.DaubAlertHours,
				RewardCommonQualityCollection=this.RewardCommonQualityCollection, RewardRareQualityCollection=this.RewardRareQualityCollection,
				RewardUniqueQualityCollection=this.RewardUniqueQualityCollection, SpecificBoosters=this.SpecificBoosters};
		}
	}
}
