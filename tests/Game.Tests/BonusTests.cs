using Assets.Scripts.Game;
using Xunit;
using RewardItem = Assets.Scripts.Game.ApiModels.Data.RewardItem;

namespace Game.Tests
{
    /// <summary>
    /// J09: bonuses granted once per their rule and timer.
    /// </summary>
    public class BonusTests
    {
        [Fact]
        public void J09_TheHourlyBonus_IsCollectedOnce_UntilItsFourHoursPass()
        {
            var storage = GameHarness.InLobby().PlayerStorage;

            Assert.True(storage.GetHourlyBonus());
            storage.CollectHourlyBonus(new RewardItem { Coins = 10 });
            Assert.Equal(53, storage.CoinsBalance);
            Assert.False(storage.GetHourlyBonus());
            Assert.InRange(storage.SecondLeftToHourlyBonus(), 4 * 3600 - 1, 4 * 3600);

            PopupTests.ServerClockAhead(4 * 3600 + 1);
            Assert.True(storage.GetHourlyBonus());
        }

        [Fact]
        public void J09_RatingTheGame_IsRewardedOncePerVersion()
        {
            var storage = GameHarness.InLobby().PlayerStorage;

            storage.SaveRate(5);
            storage.SaveRate(4);
            Assert.True(storage.IsVersionRated());
            Assert.Equal(53, storage.CoinsBalance);

            // An update of the game may be rated again.
            GameApp.GameVersion += ".1";
            Assert.False(storage.IsVersionRated());
            storage.SaveRate(3);
            Assert.Equal(63, storage.CoinsBalance);
        }
    }
}
