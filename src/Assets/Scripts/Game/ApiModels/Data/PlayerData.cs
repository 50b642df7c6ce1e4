/*
 * Player state model. It holds coin and bingo credit balances, booster counts keyed by string,
 * experience and level, profile fields, purchase flags and counts, the tutorial step, bonus
 * collection times, and lists of collections, collected and waiting rewards, shown popups and
 * achievement progress.
 */
using System.Collections.Generic;
using Context.BingFullControl;

namespace Assets.Scripts.Game.ApiModels.Data
{
    public class PlayerData
    {
        public PlayerData()
        {
        }

        public int CoinsBalance
        {
            get; set;
        }

        public int BingoCreditsBalance
        {
            get;set;
        }

        /// <summary>
        /// Maps a booster key to the number the player holds.
        /// </summary>
        public Dictionary<string, int> BoosterBalance
        {
            get; set;
        }

        public int Experience
        {
            get; set;
        }

        public int Level { get; set; }

        public string Nickname
        {
            get;set;
        }

        public int DaubAlertTime
        {
            get; set;
        }

        public string AvatarId
        {
            get; set;
        }

        public bool HasMemberCard
        {
            get;
            set;
        }

        public bool IsFirstTimeDepositDone
        {
            get; set;
        }

        public int TransactionCount
        {
            get; set;
        }

        public int TutorialStep
        {
            get; set;
        }

        public List<PlayerBonusItemData> Bonuses
        {
            get; set;
        }

        public GameRateData Game
        {
            get; set;
        }

        /// <summary>
        /// Per-player statistics used by the bingo full-control settings.
        /// </summary>
        public List<BingoFullControlStatItem> BingoFullControl
        {
            get; set;
        }

        /// <summary>
        /// List of collected collection items... the one that were revelled during game or purchased.
        /// </summary>
        public List<CollectionUserType> Collections
        {
            get; set;
        }

        /// <summary>
        /// List of collection items that were newly revealed, but not yet seem by user.
        /// </summary>
        public List<CollectionUserType> NewCollections
        {
            get; set;
        }

        public List<string> CollectionRewardsCollected{
            get;set;
        }

        /// <summary>
        /// Collected and waiting freebies are kept as two separate string lists, so moving an entry
        /// from waiting to collected means updating both.
        /// </summary>
        public List<string> FreebiesRewardsCollected
        {
            get;set;
        }

        public List<string> FreebiesRewardsWaiting
        {
            get;set;
        }

        public List<string> FtuePopupsShown
        {
            get;set;
        }

        /// <summary>
        /// Progress records of the type AchievementsController looks up by Id; it appends a new
        /// zeroed record here when one is missing, so this list needs to exist before achievements
        /// are read.
        /// </summary>
        public List<AchievementUserType> Achievements
        {
            get;set;
        }

        /// <summary>
        /// Rigged state kept as a completion flag plus a separate integer count.
        /// </summary>
        public bool IsRiggedComplete
        {
            get; set;
        }

        public int RiggedCount
        {
            get; set;
        }
    }
}
