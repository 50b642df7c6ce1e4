using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels.Data;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J10: achievements counted from play and their step rewards collected, as
    /// AchievementPopupItem collects them. A step completed in play shows its tooltip and
    /// indicators, which only a scene holds; here the completed step comes with the player's data.
    /// </summary>
    public class AchievementTests
    {
        [Fact]
        public void J10_PlayCountsTowardTheCurrentStep_AndACompletedStepIsRewardedOnce()
        {
            var game = GameHarness.InLobby();
            var achievements = game.AchievementsController;

            achievements.ApplyAchievementProgress(30, "daubXSpots", null, 0, false);
            Assert.Equal(0.6f, achievements.GetAchievementProgress("2"));
            Assert.Null(achievements.GetAchievementReward("2").rewardItem);

            // The player's data comes back with the first spin step done.
            var player = game.PlayerStorage.GetPlayerData();
            player.Achievements = new List<AchievementUserType> { new AchievementUserType { Id = "3", SubType = "spinXSpinsInAllSlots", Progress = 1 } };
            game.PlayerStorage.ApplyPlayer(player);

            // No count goes on while the step's reward waits.
            achievements.ApplyAchievementProgress(5, "spinXSpinsInAllSlots", null, 0, false);
            Assert.Equal(1f, achievements.GetAchievementProgress("3"));

            var reward = achievements.GetAchievementReward("3").rewardItem;
            achievements.RewardCollected("3");
            game.PlayerStorage.ApplyAchievementReward(reward);
            Assert.Equal(93, game.PlayerStorage.CoinsBalance);
            Assert.Null(achievements.GetAchievementReward("3").rewardItem);

            achievements.ApplyAchievementProgress(500, "spinXSpinsInAllSlots", null, 0, false);
            Assert.Equal(1.5f, achievements.GetAchievementProgress("3"));
            Assert.Equal(1000, achievements.GetCurrentAchievementGoal("spinXSpinsInAllSlots"));
        }
    }
}
